/*
 * Abstraction over the Windows Forms folder picker. ShowDialog returns a DialogResult, and
 * SelectedPath holds the chosen folder.
 */
using System.Windows.Forms;

namespace SeltaRio.SyvoVel.Shared
{
    public interface IFolderBrowserDialog
    {
        string SelectedPath { get; set; }

        DialogResult ShowDialog();

        void Reset();
    }
}
