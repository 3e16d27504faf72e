/*
 * Puts a Windows Forms save-file dialog behind an interface that exposes its file name, filter and
 * starting folder.
 */
using System.Windows.Forms;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared.Impl
{
    public class SaveFileDialogWrapper : ISaveFileDialog
    {
        private SaveFileDialog _saveFileDialog;

        /// <summary>
        /// Call this before anything else: every property and ShowDialog use this field, which is
        /// null until set. Each call makes a fresh dialog and drops earlier values.
        /// </summary>
        public void Reset()
        {
            _saveFileDialog = new SaveFileDialog();
        }

        public string FileName 
        {
            get => _saveFileDialog.FileName; 
            set => _saveFileDialog.FileName = value;
        }

        public string Filter
        {
            get => _saveFileDialog.Filter;
            set => _saveFileDialog.Filter = value;
        }

        public string InitialDirectory 
        {
            get => _saveFileDialog.InitialDirectory;
            set => _saveFileDialog.InitialDirectory = value;
        }

        public DialogResult ShowDialog()
        {
            return _saveFileDialog.ShowDialog();
        }
    }
}
