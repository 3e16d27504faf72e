namespace SeltaRio.Models.Entities
{
    /// <summary>
    /// This class represents information about a storage array
    /// for selection purposes.
    /// </summary>
    public class ArraySelectionInformation
    {
        /// <summary>
        /// Name property. This is the display name of the storage array
        /// instance.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// ScSerialNumber property. This is the thick SC serial number of
        /// an array instance that is associated with the display name.
        /// </summary>
        public string ScSerialNumber { get; set; }

        /// <summary>
        /// IsSelected property.
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
