namespace SeltaRio.Models.ViewModels.Modals.Generic
{
    /// <summary>
    /// The file the result modal offers to open.
    /// </summary>
    public class ResultModalModel
    {
        public string FilePath { get; set; }
    }
}
