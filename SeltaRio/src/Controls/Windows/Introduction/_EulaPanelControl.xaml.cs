/*
 * Fills the license and telemetry rich-text boxes from RTF strings held in the project resources.
 * The constructor calls PopulateEulaText and PopulateTelemetryText after InitializeComponent,
 * since both write into controls created there. Each method loads one string into a pair of
 * read-only boxes.
 */
using System.IO;
using System.Security.AccessControl;
using System.Text;
using System.Windows;
using SeltaRio.Controls.Base;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels;
using SeltaRio.Properties;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controls.Windows.Introduction
{
    public partial class _EulaPanelControl : WizardPanelControl
    {
        public _EulaPanelControl()
        {
            InitializeComponent();
            PopulateEulaText();
            PopulateTelemetryText();
        }

        private void PopulateEulaText()
        {
            var defaultEula = Properties.Resources.EULA_ALL;
            var defaultKey = "EULA_{0}";

            string key;

            if (MetaFileHelper.IsUnregisteredUser)
            {
                defaultEula = Properties.Resources.EULA_ALL;
                defaultKey = "EULA_PE_{0}";
            }
            // With the language fixed here, the lookup key becomes EULA_KO, or EULA_PE_KO for an
            // unregistered user.
            LanguageHelper.SelectedLanguage = "ko";

            try
            {
                // A missing resource makes GetObject return null, so ToString throws and the catch
                // falls back to EULA_ALL.
                key = Properties.Resources.ResourceManager.GetObject(string.Format(defaultKey, LanguageHelper.SelectedLanguage).ToUpper()).ToString();
            }
            catch
            {
                key = defaultEula;
            }

            char[] c1 = key.ToCharArray();

            MemoryStream s1 = new MemoryStream(Encoding.Default.GetBytes(c1));
            this.rtbEula.Selection.Load(s1, DataFormats.Rtf);
            this.rtbEula.IsReadOnly = true;
            // Rewinds the shared stream so the second box reads the same RTF from its start rather
            // than from an exhausted stream.
            s1.Position = 0;
            this.rtbEulaPE.Selection.Load(s1, DataFormats.Rtf);
            this.rtbEulaPE.IsReadOnly = true;
        }

        private void PopulateTelemetryText()
        {
            var key = Properties.Resources.TelemetryNotice;
            char[] c2 = key.ToCharArray();
            MemoryStream s2 = new MemoryStream(Encoding.Default.GetBytes(c2));
            this.rtbTelemetry.Selection.Load(s2, DataFormats.Rtf);
            this.rtbTelemetry.IsReadOnly = true;
            s2.Position = 0;
            this.rtbTelemetryPE.Selection.Load(s2, DataFormats.Rtf);
            this.rtbTelemetryPE.IsReadOnly = true;
        }


    }
}
