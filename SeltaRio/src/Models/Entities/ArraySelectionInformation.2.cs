/*
 * Holds one array's name and serial number, and whether the user has selected it.
 */
namespace SeltaRio.Models.Entities
{
    public class ArraySelectionInformation
    {
        public string Name { get; set; }
        public string ScSerialNumber { get; set; }
        public bool IsSelected { get; set; }
    }
}
