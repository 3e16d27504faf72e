/*
 * Folder picker with Reset, SelectedPath and a modal ShowDialog returning DialogResult.
 */
using System.Windows.Forms;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared
{
    public interface IFolderBrowserDialog
    {
        void Reset();

        string SelectedPath { get; set; }

        DialogResult ShowDialog();
    }
}
