/*
 * Puts a Windows Forms folder picker behind an interface. Reset must run first, since the dialog
 * field stays null until then and every other member reads it.
 */
using System.Windows.Forms;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared.Impl
{
    public class FolderBrowserDialogWrapper : IFolderBrowserDialog
    {
        private FolderBrowserDialog _dialog;

        public void Reset()
        {
            _dialog = new FolderBrowserDialog();
        }

        public string SelectedPath 
        { 
            get => _dialog.SelectedPath;
            set => _dialog.SelectedPath = value; 
        }

        public DialogResult ShowDialog()
        {
            return _dialog.ShowDialog();
        }
    }
}
