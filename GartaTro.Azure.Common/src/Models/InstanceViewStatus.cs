/*
 * One status entry, pairing a Code with its DisplayStatus text.
 */
namespace GartaTro.Azure.Common.Models
{
    public class InstanceViewStatus
    {
         public string Code { get; set; }
         public string DisplayStatus { get; set; }
    }
}
