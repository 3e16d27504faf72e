/*
 * Abstraction over the Windows Forms save dialog. Set Filter, InitialDirectory and FileName, call
 * ShowDialog and then read FileName. Reset is available before the dialog is reused.
 */
using System.Windows.Forms;

namespace SeltaRio.SyvoVel.Shared
{
    public interface ISaveFileDialog
    {
        string FileName { get; set; }
        string Filter { get; set; }
        string InitialDirectory { get; set; }

        void Reset();

        DialogResult ShowDialog();
    }
}
