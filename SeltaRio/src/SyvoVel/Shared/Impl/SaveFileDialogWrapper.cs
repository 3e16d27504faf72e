/*
 * Wraps the Windows Forms save-file dialog behind an interface and passes the file name, filter
 * and starting folder straight through to it.
 */
using System.Windows.Forms;

namespace SeltaRio.SyvoVel.Shared.Impl
{
    public class SaveFileDialogWrapper : ISaveFileDialog
    {
        SaveFileDialog _saveFileDialog;

        /// <summary>
        /// Creates a new dialog, so values set before a Reset are lost. Every property and
        /// ShowDialog needs at least one Reset first, because the field is null until then.
        /// </summary>
        public void Reset()
        {
            _saveFileDialog = new SaveFileDialog();
        }

        public string FileName
        {
            get { return _saveFileDialog.FileName; }
            set { _saveFileDialog.FileName = value; }
        }

        public string Filter
        {
            // Uses the Windows Forms description|pattern pairs, e.g. "Excel files|*.xlsx"; a
            // malformed string makes the setter throw.
            get { return _saveFileDialog.Filter; }
            set { _saveFileDialog.Filter = value; }
        }

        public string InitialDirectory
        {
            get { return _saveFileDialog.InitialDirectory; }
            set { _saveFileDialog.InitialDirectory = value; }
        }

        public DialogResult ShowDialog()
        {
            return _saveFileDialog.ShowDialog();
        }
    }
}
