/*
 * Wraps a Windows Forms folder picker behind an interface. Each Reset discards the previous dialog
 * and its chosen path, and SelectedPath and ShowDialog work only after the first Reset.
 */
using System.Windows.Forms;

namespace SeltaRio.SyvoVel.Shared.Impl
{
    public class FolderBrowserDialogWrapper : IFolderBrowserDialog
    {
        FolderBrowserDialog _dialog;

        public void Reset()
        {
            _dialog = new FolderBrowserDialog();
        }

        public string SelectedPath
        {
            get { return _dialog.SelectedPath; }
            set { _dialog.SelectedPath = value; }
        }

        public DialogResult ShowDialog()
        {
            return _dialog.ShowDialog();
        }
    }
}
