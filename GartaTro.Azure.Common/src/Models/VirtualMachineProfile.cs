/*
 * Scale set model profile, holding only its storage profile.
 */
namespace GartaTro.Azure.Common.Models
{
	public class VirtualMachineProfile
	{
		public StorageProfile StorageProfile { get; set; }
	}
}
