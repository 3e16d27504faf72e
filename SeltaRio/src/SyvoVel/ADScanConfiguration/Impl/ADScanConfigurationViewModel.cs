/*
 * Supplies the dialog's bindable state: localized texts, two text fields, two checkboxes, and the
 * Scan and Cancel commands. Domain is prefilled from the local host's DNS name. Scan refills an
 * empty domain the same way and then raises YesClicked, and Cancel raises CancelClicked. The
 * owning window listens to both and reads the field values. Dispose drops all subscribers, so no
 * event reaches the window afterwards.
 */
using DotNetPLog;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows.Input;

namespace SeltaRio.SyvoVel.ADScanConfiguration.Impl
{
    public sealed class ADScanConfigurationViewModel
                   : IADScanConfigurationViewModel
    {
        #region Events and fields
        public event EventHandler YesClicked;
        public event EventHandler NoClicked;
        public event EventHandler CancelClicked;
        public event PropertyChangedEventHandler PropertyChanged;

        public StringField ActiveDirectoryServer { get; set; }
        public StringField Domain { get; set; }
        public Field<bool> PromptForCredentials { get; set; }
        public Field<bool> ServersOnly { get; set; }
        public string Title { get; set; }
        public string Notes { get; set; }
        public string ScanButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public ICommand Scan { get; set; }
        public ICommand Cancel { get; set; }

        #endregion

        public ADScanConfigurationViewModel()
        {
            Initialize();
        }

        #region IModalViewModel implementation

        /// <summary>
        /// Nulling the events releases the handlers the window attached. Later Scan or Cancel
        /// executions then raise nothing.
        /// </summary>
        public void Dispose()
        {
            YesClicked = null;
            NoClicked = null;
            CancelClicked = null;
            PropertyChanged = null;
        }

        #endregion

        private void Initialize()
        {
            Title = Strings.GetString(Strings.StringIndex.SelectActiveDirectoryQueryParameters);
            Notes = Strings.GetString(Strings.StringIndex.DefaultToEnterpriseADServerNote);

            ActiveDirectoryServer = new StringField()
            {
                Label = Strings.GetString(Strings.StringIndex.ActiveDirectoryServerLabel),
                Value = string.Empty
            };

            Domain = new StringField()
            {
                Label = Strings.GetString(Strings.StringIndex.ADDomainLabel),
                Value = GetDomain()
            };

            PromptForCredentials = new Field<bool>()
            {
                Label = Strings.GetString(Strings.StringIndex.ADPromptForCredentialsLabel),
                Value = false
            };

            ServersOnly = new Field<bool>()
            {
                Label = Strings.GetString(Strings.StringIndex.ADServersOnlyLabel),
                Value = false
            };

            ScanButtonText = Strings.GetString(Strings.StringIndex.StartADScan);
            CancelButtonText = Strings.GetString(Strings.StringIndex.CancelButtonText);

            Cancel = new RelayCommand((execute) =>
            {
                if (CancelClicked != null) CancelClicked(this, EventArgs.Empty);
            });

            // The can-execute delegate always returns true, so Scan stays enabled even when every
            // field is empty.
            Scan = new RelayCommand((canExecute) =>
            {
                return true;
            }, (execute) =>
            {
                // An empty domain, for example one the user cleared, is replaced by a new field
                // holding the host-derived domain before YesClicked is raised, so the window reads
                // that value.
                if (string.IsNullOrEmpty(Domain.Value))
                {
                    Domain = new StringField { Value = GetDomain() };
                }
                if (YesClicked != null) YesClicked(this, EventArgs.Empty);
            });

        }

        /// <summary>
        /// Drops the first label of the local host's fully qualified name. For example,
        /// "pc01.corp.example.com" splits into four parts and Skip(1) leaves "corp.example.com". A
        /// name without dots, such as "pc01", gives an empty string, and any DNS failure also
        /// returns empty.
        /// </summary>
        private static string GetDomain()
        {
            try
            {
                var splitDomain = Dns.GetHostEntry("").HostName.Split('.').ToList();
                var resultDomain = splitDomain.Skip(1);

                return string.Join(".", resultDomain);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
