/*
 * Save file picker carrying FileName, Filter and InitialDirectory, with Reset and a ShowDialog
 * returning DialogResult.
 */
using System.Windows.Forms;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared
{
    public interface ISaveFileDialog
    {
        void Reset();

        string FileName { get; set; }

        string Filter { get; set; }

        string InitialDirectory { get; set; }

        DialogResult ShowDialog();
    }
}
