/*
 * Disk encryption setting, holding only the encryption type string.
 */
namespace GartaTro.Azure.Common.Models
{
    public class Encryption
    {
        public string Type { get; set; }
    }
}
