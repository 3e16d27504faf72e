/*
 * Reference to another resource that carries only its Id, for matching against full records.
 */
namespace GartaTro.Azure.Common.Models
{
	public class IdPointer
	{
		public string  Id { get; set; }
	}
}
