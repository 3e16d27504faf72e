/*
 * Exposes provisioning-file settings as static, lazily cached values and acts on them: it opens
 * the portal, checks for a newer build, enforces expiry and picks the logo. Most values are
 * fetched from the shared TargetManager on first read and kept for the rest of the process. The
 * portal address prefers AppRunner.MetaConfiguration and falls back to TargetManager. Expiry
 * handling shows modal dialogs and may shut the application down, so it needs a running WPF
 * Application.
 */
using SeltaRio.Controllers.Modals.Initialization;
using SeltaRio.Manager;
using SeltaRio.Models.DataModels;
using SeltaRio.Helper;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.Enums;
using DotNetPLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace SeltaRio.Helper
{
    public sealed class MetaFileHelper : HelperBase
    {
        #region members
        /// <summary>
        /// Shared CollectionTypeHelper singleton that validates and parses the requested scan
        /// names.
        /// </summary>
        private static CollectionTypeHelper CollectionTypeInstance => SingeltonBase<CollectionTypeHelper>.Instance;

        /// <summary>
        /// The name and email fields are cached once they are non-null, so an empty string from
        /// TargetManager is kept. _appUrl, _collectorId and _requesterCompany are fetched again for
        /// as long as they are empty.
        /// </summary>
        private static string _appUrl;
        private static string _versionNumber;
        private static string _ownerFirstName;
        private static string _ownerLastName;
        private static string _ownerCompanyName;
        private static string _requesterFirstName;
        private static string _requesterLastName;
        private static string _requesterCompany;
        private static string _requesterEmail;
        private static string _collectorId;

        private static string[] _requestedScans;
        /// <summary>
        /// Null means the value has not been read yet, so a false answer is cached just like true
        /// and is not fetched again.
        /// </summary>
        private static bool? _isOemRestricted;
        private static bool? _isUnregisteredUser;
        private static bool? _isLogoInMeta;
        #endregion

        #region props
        /// <summary>
        /// Gets a value indicating whether [metafile was detected].
        /// </summary>
        /// <value>
        /// <c>true</c> if [metafile was detected]; otherwise, <c>false</c>.
        /// </value>
        public static bool MetaFileDetected => true;

        /// <summary>
        /// Gets the app URL.
        /// </summary>
        public static string AppUrl
        {
            get
            {
                // An empty configured value counts as missing. For example, a
                // MetaConfiguration.AppUrl of spaces trims to empty, so GetMetaFileAppUrl is asked
                // instead. If both sources are empty, the lookup repeats on every read.
                if (string.IsNullOrEmpty(_appUrl))
                {
                    _appUrl = AppRunner.MetaConfiguration?.AppUrl?.Trim();

                    if (string.IsNullOrEmpty(_appUrl))
                        _appUrl = TargetManager.GetMetaFileAppUrl();
                }
                return _appUrl;
            }
        }

        /// <summary>
        /// Gets the collector id.
        /// </summary>
        public static string CollectorId
        {
            get
            {
                if (string.IsNullOrEmpty(_collectorId))
                    _collectorId = TargetManager.GetMetaFileCollectorId();
                return _collectorId;
            }
        }

        /// <summary>
        /// Gets the version number.
        /// </summary>
        /// <value>
        /// The version number.
        /// </value>
        public static string VersionNumber
        {
            get
            {
                // Taken from the running assembly, not the provisioning file, as a four-part
                // version string such as 1.2.3.4.
                if (string.IsNullOrEmpty(_versionNumber))
                    _versionNumber = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                return _versionNumber;
            }
        }

        /// <summary>
        /// Gets the first name of the owner.
        /// </summary>
        /// <value>
        /// The first name of the owner.
        /// </value>
        public static string OwnerFirstName
        {
            get
            {
                if (_ownerFirstName == null)
                    _ownerFirstName = TargetManager.GetMetaEndUserFirstName();
                return _ownerFirstName;
            }
        }
        /// <summary>
        /// Gets the last name of the owner.
        /// </summary>
        /// <value>
        /// The last name of the owner.
        /// </value>
        public static string OwnerLastName
        {
            get
            {
                if (_ownerLastName == null)
                    _ownerLastName = TargetManager.GetMetaEndUserLastName();
                return _ownerLastName;
            }
        }
        /// <summary>
        /// Gets the name of the owner company.
        /// </summary>
        /// <value>
        /// The name of the owner company.
        /// </value>
        public static string OwnerCompanyName
        {
            get
            {
                if (_ownerCompanyName == null)
                    _ownerCompanyName = TargetManager.GetMetaEndUserCompany();
                return _ownerCompanyName;
            }
        }

        /// <summary>
        /// Gets the first name of the requester.
        /// </summary>
        /// <value>
        /// The first name of the requester.
        /// </value>
        public static string RequesterFirstName
        {
            get
            {
                if (_requesterFirstName == null)
                    _requesterFirstName = TargetManager.GetMetaRequesterFirstName();
                return _requesterFirstName;
            }
        }
        /// <summary>
        /// Gets the last name of the requester.
        /// </summary>
        /// <value>
        /// The last name of the requester.
        /// </value>
        public static string RequesterLastName
        {
            get
            {
                if (_requesterLastName == null)
                    _requesterLastName = TargetManager.GetMetaRequesterLastName();
                return _requesterLastName;
            }
        }
        /// <summary>
        /// Gets the requester's company.
        /// </summary>
        /// <value>
        /// The requester's company.
        /// </value>
        public static string RequesterCompany
        {
            get
            {
                if (string.IsNullOrEmpty(_requesterCompany))
                    _requesterCompany = TargetManager.GetMetaRequesterCompany();
                return _requesterCompany;
            }
        }
        /// <summary>
        /// Gets the requester's email.
        /// </summary>
        /// <value>
        /// The requester's email.
        /// </value>
        public static string RequesterEmail
        {
            get
            {
                if (_requesterEmail == null)
                    _requesterEmail = TargetManager.GetMetaRequesterEmail();
                return _requesterEmail;
            }
        }
        
        /// <summary>
        /// Gets the requested scans.
        /// </summary>
        /// <value>
        /// The asset types requested by the metafile.
        /// </value>
        public static string[] RequestedScans
        {
            get
            {
                // An empty array is treated like null and fetched again on each read until
                // TargetManager returns entries.
                if (_requestedScans == null || _requestedScans.Count() == 0)
                    _requestedScans = TargetManager.GetMetaDefaultAssetTypes();

                return _requestedScans;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the collector is OEM restricted.
        /// </summary>
        /// <value>
        /// <c>true</c> if the collector is OEM restricted; otherwise, <c>false</c>.
        /// </value>
        public static bool IsOemRestricted
        {
            get
            {
                if(!_isOemRestricted.HasValue)
                    _isOemRestricted = TargetManager.GetMetaFileIsOemRestricted();

                return _isOemRestricted.Value;
            }
        }

        /// <summary>
        /// Returns one of two fixed platform names, choosing the first for unregistered users.
        /// Reading IsUnregisteredUser may trigger the first TargetManager lookup.
        /// </summary>
        public static string GetCurrentPlatform()
        {
            if(IsUnregisteredUser)
                return "WindowsDotNetPE";
            return "WindowsDotNet";
        }

        public static bool IsUnregisteredUser
        {
            get
            {
                if (!_isUnregisteredUser.HasValue)
                    _isUnregisteredUser = TargetManager.GetMetaFileIsUnregisteredUser();

                return _isUnregisteredUser.Value;
            }
        }

        /// <summary>
        /// Are we are using the default logo or someone elses?
        /// </summary>
        public static bool IsLogoInMeta
        {
            get
            {
                if (!_isLogoInMeta.HasValue)
                    _isLogoInMeta = TargetManager.IsLogoInMetaFile();

                return _isLogoInMeta.Value;
            }
        }
        #endregion
        #region constructors
        /// <summary>
        /// Private so that the class is used only through its static members.
        /// </summary>
        private MetaFileHelper() { }
        #endregion
        /// <summary>
        /// Launches the web portal.
        /// </summary>
        public static void LaunchWebPortal()
        {
            // Opens the browser at GetUrl(), which is the provisioned address or the built-in
            // default.
            Utility.Launcher.LaunchBrowser(GetUrl());
        }

        /// <summary>
        /// Gets the register URL.
        /// </summary>
        public static void GetRegisterUrl()
        {
            // Returns nothing. It launches the browser at the GetUrl() base with /register/OP
            // appended.
            Utility.Launcher.LaunchBrowser(GetUrl()+ "/register/OP");
        }

        public static string GetUrl()
        {
            // Starts from the built-in default and replaces it only with a non-empty AppUrl, so
            // this method never returns an empty address.
            string url = AppSettings.Metafile.DEFAULT_APP_URL;
            if (MetaFileDetected)
            {
                if (!string.IsNullOrEmpty(AppUrl))
                    url = AppUrl;
            }
            return url;
        }

        /// <summary>
        /// Retrieves the latest image of software available
        /// </summary>
        public static void StartCaptureNewSoftwareVersionAvailable(int settingsSoftwareUpdateEnabled)
        {
            // Each backup option also needs its feature toggle. MetaFileDetected is always true,
            // so the toggles alone decide.
            bool softwareUpdateBackupExe = MetaFileDetected && AppRunner.IsFeatureToggleEnabled("09-19-COLLECTOR_SOFT_UPDATE_BACKUP_EXE");
            bool softwareUpdateBackupLogs = MetaFileDetected && AppRunner.IsFeatureToggleEnabled("09-19-COLLECTOR_SOFT_UPDATE_BACKUP_LOGS");
            SoftwareUpdateManager softwareUpdateMgr = new SoftwareUpdateManager(AppUrl,IsUnregisteredUser,VersionNumber,CollectorId,softwareUpdateBackupExe,softwareUpdateBackupLogs);
            // The handler is attached before the check starts so that a result raised during the
            // call is not missed.
            softwareUpdateMgr.Callback += NewerVersionAvailableCallback;
            // The setting is an int flag: only 1 enables updates, and any other value, such as 0
            // or 2, passes false. The result arrives through NewerVersionAvailableCallback, not as
            // a return value.
            softwareUpdateMgr.IsSoftwareVersionAvailable(settingsSoftwareUpdateEnabled == 1);
        }

        /// <summary>
        /// Shows the new version modal when a newer version is available
        /// </summary>
        private static void NewerVersionAvailableCallback(bool newVersionAvailable, SoftwareUpdateManagerResponse.CheckStatus VersionCheckStatus, string downloadUrl)
        {
            // Only a newer version shows anything. The dialog is queued through
            // AppRunner.BeginInvoke rather than opened inside the callback.
            if (newVersionAvailable)
            {
                AppRunner.BeginInvoke(() =>
                {
                    CollectorNewVersionController modal = new CollectorNewVersionController();
                    modal.ShowDialogModal();
                });
            }
        }

        /// <summary>
        /// Handles the meta expiration.
        /// </summary>
        public static bool HandleMetaExpiration()
        {
            //switch to OnExplicitShutdown so we can shutdown gracefully if meta expires
            System.Windows.Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            // Returns true when the caller should stop: the expired collector, or one without a
            // metafile, has been shut down, or the user chose the primary button of the
            // expiring-soon dialog. False means the run continues.
            if (MetaFileDetected)
            {
                DateTime certExpirationDate = TargetManager.GetMetaClientCertExpirationDate();
                AppRunner.Trace.Info($"METAFILE EXPIRATION:: Today is {DateTime.Now:MM-dd-yyyy}, this collector's metafile is set to expire on {certExpirationDate.Date:MM-dd-yyyy}.");

                // Compares dates only. A collector that expires today is still valid, while one
                // that expired yesterday shows the expired dialog and then shuts the application
                // down.
                if (certExpirationDate < DateTime.Now.Date)
                {
                    AppRunner.Trace.Info("METAFILE EXPIRATION:: This collector has expired.");

                    CollectorExpiredController modal = new CollectorExpiredController();
                    modal.ShowDialogModal();

                    AppRunner.ShutdownApplication(ExitCodes.APP_CLOSED);
                    return true;
                }
                // Reached only when the collector has not expired. With a threshold of 30, an
                // expiry 10 days from today shows the warning, and an expiry exactly 30 days away
                // also counts.
                if (certExpirationDate <= DateTime.UtcNow.Date.AddDays(AppSettings.Metafile.IMMINENT_EXPIRATION_THRESHOLD))
                {
                    AppRunner.Trace.Info($"METAFILE EXPIRATION:: This collector's expiration is less than {AppSettings.Metafile.IMMINENT_EXPIRATION_THRESHOLD} days away.");

                    CollectorExpiringSoonController modal = new CollectorExpiringSoonController();
                    modal.ShowDialogModal();
                    bool? userSelected = modal.IsPrimarySelected();

                    // A dismissed dialog gives null and counts like the secondary choice, so the
                    // run continues.
                    if (userSelected.HasValue && userSelected.Value == true)
                        return true;
                    else
                        AppRunner.Trace.Info("METAFILE EXPIRATION:: The user has decided to continue with this collector.");
                }
            }
            else
            {
                AppRunner.Trace.Info("METAFILE EXPIRATION:: No Metafile was detected.");
                AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.METAFILE_IS_MISSING_HEADER), Strings.GetString(Strings.StringIndex.METAFILE_IS_MISSING_BODY));

                AppRunner.ShutdownApplication(ExitCodes.APP_CLOSED);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the logo.
        /// </summary>
        /// <param name="logo">The logo.</param>
        public static bool GetLogo(out ImageSource logo)
        {
            // Uses the provisioned logo only when the file says it has one and its bytes are
            // non-empty. Otherwise it falls back to the bundled image. The return value reports
            // whether the provisioned logo was used.
            if (MetaFileDetected && IsLogoInMeta)
            {
                byte[] logoBytes = TargetManager.GetMetaLogoImage();

                if (logoBytes != null && logoBytes.Length > 0)
                {
                    logo = ImageHelper.ConvertByteArrayToImageSource(logoBytes);
                    return true;
                }
            }

            logo = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/SeltaRio;component/Resources/BribeLixLogo.png"));
            return false;
        }

        /// <summary>
        /// Always returns the bundled alternative image and false, in line with GetLogo, where
        /// false means no provisioned logo was used.
        /// </summary>
        public static bool GetLogoPE(out ImageSource logo)
        {
            logo = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/SeltaRio;component/Resources/Logo_PE.png"));
            return false;
        }

        /// <summary>
        /// Gets the requested collection types based on 'req.add'
        /// </summary>
        public static List<CollectionType> GetRequestedCollectionTypes()
        {
            string[] scans = RequestedScans;

            // An empty array, or a null first entry, yields an empty list. Null entries further
            // down are left to IsValid.
            if (scans.Length < 1 || scans[0] == null)
                return new List<CollectionType>();

            List<CollectionType> collectionTypes = new List<CollectionType>();
            foreach (string scan in scans)
            {
                // Names that IsValid rejects are dropped without notice, so the result can be
                // shorter than the scan list. Duplicates are kept.
                if (CollectionTypeInstance.IsValid(scan))
                {
                    collectionTypes.Add(CollectionTypeInstance.Parse(scan));
                }
            }
            return collectionTypes;
        }
    }
}
