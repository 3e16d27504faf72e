/*
 * Backs the step where a user picks what the file system scan covers: whole drives, typed or
 * browsed paths, or an imported file. SelectFileSystem disables the button for the chosen mode and
 * records it. AddPath normalizes a path, rejects blanks, duplicates and a full list, and checks
 * the folder's access rules. When access is lacking, it asks for credentials and proves them by
 * listing the folder before adding it. Each added path gets a Remove button wired back to
 * RemovePath. Both methods keep PathsSelected, the path counter, its "x of y" text and the drive
 * drop-down selection in step. The constructor does not create the collections, buttons or display
 * text, so these must be assigned first.
 */
using SeltaRio.Utility.CustomObjects;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Helper.WinCredentialsUi;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Security.AccessControl;
using System.Security.Policy;
using System.Security.Principal;
using Collector.UI.Common.Enum;

namespace SeltaRio.Models.ViewModels.Collectors.Dossier
{
    using System.Diagnostics.CodeAnalysis;

    using GartaTro.Collector.Common.Extensions;

    [ExcludeFromCodeCoverage]
    public class FileSystemSelectViewModel
    {
        public FileSystemSelectViewModel()
        {
            TotalDrivePathsSelected = new NotifyObject<int> { Value = 0 };
            TotalDrivesSelected = new NotifyObject<int>();
            SelectedFileSystemType = new NotifyObject<FileSystemScans> { Value = FileSystemScans.SelectDrives };
            ShowDrivesDropDown = new NotifyObject<bool>();
            AllSelected = new NotifyObject<bool>();
            PartialSelected = new NotifyObject<bool>();
            NoneSelected = new NotifyObject<bool> { Value = true };
        }

        public long MaxPaths { get; set; }
        public string TitleText { get; set; }
        public string MapDriveText { get; set; }
        public string TotalDrivePathsDisplayText { get; set; }
        public NotifyObject<string> TotalDrivesPathSelectedDisplayText { get; set; }
        public string DrivesListTitle { get; set; }
        public NotifyObject<int> TotalDrivePathsSelected { get; set; }
        public ButtonObject SelectDrivesButton { get; set; }
        public ButtonObject SelectPathsButton { get; set; }
        public ButtonObject ImportFileButton { get; set; }
        public NotifyObject<FileSystemScans> SelectedFileSystemType { get; set; }
        public NotifyObject<int> TotalDrivesSelected { get; set; }
        public ButtonObject DrivesDropDownButton { get; set; }
        public ButtonObject SelectAllButton { get; set; }
        public NotifyObject<bool> ShowDrivesDropDown { get; set; }
        public ObservableCollection<DriveDropDownItem> DrivesDropDown { get; set; }
        public NotifyObject<bool> AllSelected { get; set; }
        public NotifyObject<bool> PartialSelected { get; set; }
        public NotifyObject<bool> NoneSelected { get; set; }
        public string SelectPathsParagraph { get; set; }
        public TextBoxObject PathTextBox { get; set; }
        public ButtonObject AddButton { get; set; }
        public ButtonObject BrowseButton { get; set; }
        public string ImportFromFileParagraph { get; set; }
        public string PathLimitText { get; set; }
        public ButtonObject ImportButton { get; set; }
        public ObservableCollection<SelectedPath> PathsSelected { get; set; }
        public ButtonObject NextButton { get; set; }
        public ButtonObject CancelButton { get; set; }

        /// <summary>
        /// The button for the active mode is disabled and the other two are enabled. Any value not
        /// listed falls through to the drive-selection layout.
        /// </summary>
        public void SelectFileSystem(FileSystemScans scan)
        {
            switch (scan)
            {
                case FileSystemScans.SelectPaths:
                    SelectDrivesButton.IsDisabled.Value = false;
                    SelectPathsButton.IsDisabled.Value = true;
                    ImportFileButton.IsDisabled.Value = false;
                    break;
                case FileSystemScans.ImportFile:
                    SelectDrivesButton.IsDisabled.Value = false;
                    SelectPathsButton.IsDisabled.Value = false;
                    ImportFileButton.IsDisabled.Value = true;
                    break;
                case FileSystemScans.SelectDrives:
                default:
                    SelectDrivesButton.IsDisabled.Value = true;
                    SelectPathsButton.IsDisabled.Value = false;
                    ImportFileButton.IsDisabled.Value = false;
                    break;
            }

            SelectedFileSystemType.Value = scan;
        }

        /// <summary>
        /// Returns a FolderResults value describing the outcome. Only FolderAdded means the list
        /// and counters changed.
        /// </summary>
        public FolderResults AddPath(string path)
        {
            var normalizedPath = NormalizePath(path);

            if (string.IsNullOrWhiteSpace(normalizedPath))
            {
                return FolderResults.InvalidEntry;
            }

            // Paths are compared after normalization and without regard to case, so "c:\data" and
            // "C:\Data\" are the same entry.
            if (PathsSelected.Any(a => a.Name.Equals(normalizedPath, StringComparison.InvariantCultureIgnoreCase)))
            {
                return FolderResults.AlreadyAdded;
            }

            // The duplicate check runs first, so re-adding a listed path when the list is full
            // reports AlreadyAdded, not MaxReached. The cap tested here is the literal 20, while
            // MaxPaths feeds only the display text.
            if (PathsSelected.Count() >= 20)
            {
                return FolderResults.MaxReached;
            }

            ICredentialResult creds = null;
            var pathState = CheckFolder(normalizedPath);

            switch (pathState)
            {
                case FolderState.Exist:
                    break;
                case FolderState.NeedPermission:
                    // The prompt is owned by the currently active window and is prefilled with the
                    // last credentials that got a folder added.
                    creds = WinCredentialsUi.PromptForGenericCredentials(
                        new global::System.Windows.Interop.WindowInteropHelper(AppRunner.WindowManager.GetCurrentlyActiveWindow()).Handle,
                        $"Please provide username and password credentials below for path:\n\n{normalizedPath}",
                        "GartaTro Dossier",
                        _previousSuccessfulCredentials?.Username,
                        _previousSuccessfulCredentials?.Password,
                        CredentialSaveOption.Hidden);

                    // User clicked cancel on the prompt
                    if (creds == null)
                    {
                        return FolderResults.Canceled;
                    }

                    // An empty password is refused before any connection or impersonation is
                    // attempted.
                    if (creds.Password.Length == 0)
                    {
                        return FolderResults.EmptyPassword;
                    }
                    
                    // Confirm these credentials work
                    try
                    {
                        // A blank username falls back to the current Windows account name, but
                        // only for the impersonation branch.
                        var username = string.IsNullOrWhiteSpace(creds.Username) ? Environment.UserName : creds.Username;

                        // The network-connection route is used only when a username was typed and
                        // the normalized path is a UNC share. Every other case goes through
                        // impersonation.
                        if (!string.IsNullOrWhiteSpace(creds.Username) && new Uri(normalizedPath).IsUnc)
                        {
                            try
                            {
	                            AppRunner.Trace.Info($"UNC path: {path}");
	                                     
	                            var mprResult = GartaTro.AssetType.Dossier.Orchestrator.Utility.Mpr.AddNetworkConnection(
		                            path,
		                            string.IsNullOrWhiteSpace(creds.Domain) ? creds.Username : creds.Domain + "\\" + creds.Username,
		                            creds.Password
	                            );
	                            // Listing the files is the actual proof of access. Any exception
	                            // from the connection or the listing returns MPRFailed.
	                            Directory.GetFiles(normalizedPath);

                            }
                            catch (Exception ex)
                            {
	                            AppRunner.Trace.Error("MPR network connection",ex);

	                            return FolderResults.MPRFailed;
                            }
                            finally
                            {
	                            // Runs on success and on the MPRFailed return alike, so no
	                            // connection opened here is left in place.
	                            GartaTro.AssetType.Dossier.Orchestrator.Utility.Mpr.RemoveNetworkConnection(path);
                            }
                        }
                        else
                        {
                            // Exceptions thrown while impersonating or listing reach the outer
                            // catch and also report MPRFailed.
                            ImpersonationHelper.Impersonate(creds.Domain, username, creds.Password, () => {
                                Directory.GetFiles(normalizedPath);
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        AppRunner.Trace.Error("Remote machine access failed",ex);

                        return FolderResults.MPRFailed;
                    }
                    break;

                case FolderState.Inaccessible:
                case FolderState.NotExist:
                default:
                    // A folder that is missing or whose rules cannot be read is treated as a bad
                    // entry. No credential prompt is shown for these.
                    return FolderResults.InvalidEntry;
            }

            var newPath = new SelectedPath();
            newPath.Name = normalizedPath;
            // The Remove button passes this SelectedPath to RemovePath, so removal needs no index.
            newPath.AddCommand(x => {
                RemovePath(x);
            });
            // creds is null when the folder was readable without a prompt. Only credentials that
            // passed verification replace the stored ones used to prefill the next prompt.
            newPath.CredentialResult = creds;
            if (creds != null)
            {
                _previousSuccessfulCredentials = creds;
            }
            
            PathsSelected.Add(newPath);
            TotalDrivePathsSelected.Value++;

            // With two paths and MaxPaths of 20, for example, the text reads "2 of 20".
            TotalDrivesPathSelectedDisplayText.Value = string.Format("{0} of {1}", TotalDrivePathsSelected.Value, MaxPaths);

            if (TotalDrivesSelected.Value == 1)
            {
                DrivesDropDownButton.UpdatableText.Value = "Selected drives";
            }

            // A path that matches a drive drop-down entry also marks that drive as selected,
            // keeping the drop-down consistent with the list.
            var existingDrive = DrivesDropDown.FirstOrDefault(a => a.Text.Equals(normalizedPath, StringComparison.InvariantCultureIgnoreCase));
            if (existingDrive != null && !existingDrive.IsSelected.Value)
            {                
                // Needed to do this to update Drives selected
                AppRunner.BeginInvoke(() => {
                    existingDrive.IsSelected.Value = true;
                });                
            }

            return FolderResults.FolderAdded;
        }

        /// <summary>
        /// Paths not in the list are ignored.
        /// </summary>
        public void RemovePath(SelectedPath path)
        {
            if (!PathsSelected.Contains(path))
            {
                return;
            }
            
            var selectedPathMatch = DrivesDropDown.FirstOrDefault(a => a.Text.Equals(path.Name, StringComparison.InvariantCultureIgnoreCase));
            // When the path matches a drive that is still selected, only that drive's IsSelected
            // is cleared and the method returns. The path stays in PathsSelected and the counters
            // are left unchanged here.
            if (selectedPathMatch != null && selectedPathMatch.IsSelected.Value)
            {
                selectedPathMatch.IsSelected.Value = false;
                return;
            }
            else
            {
                // A matching drive that is not selected reduces the drive count. When the count
                // reaches zero, the drop-down button goes back to its prompt text.
                if (selectedPathMatch != null)
                {
                    TotalDrivesSelected.Value--;

                    if (TotalDrivesSelected.Value == 0)
                    {
                        DrivesDropDownButton.UpdatableText.Value = "Select drives to scan";
                    }
                }
            }

            // Removing any path frees a slot, so the Add button is re-enabled.
            if (AddButton.IsDisabled.Value)
            {
                AddButton.IsDisabled.Value = false;
            }

            PathsSelected.Remove(path);
            TotalDrivePathsSelected.Value--;
            TotalDrivesPathSelectedDisplayText.Value = string.Format("{0} of {1}", TotalDrivePathsSelected.Value, MaxPaths);
        }

        /// <summary>
        /// The last credentials that got a path added. They prefill later prompts and are never
        /// cleared here.
        /// </summary>
        private ICredentialResult _previousSuccessfulCredentials = null;

        /// <summary>
        /// Result of CheckFolder. AddPath accepts Exist directly, prompts on NeedPermission, and
        /// rejects the other two.
        /// </summary>
        public enum FolderState
        {
            Exist,
            NotExist,
            Inaccessible,
            NeedPermission
        }

        /// <summary>
        /// Turns the input into an absolute local or UNC path ending in a backslash, for example
        /// "C:\Data" becomes "C:\Data\". Input the Uri constructor cannot parse, such as a relative
        /// "Data", yields null, which AddPath reports as InvalidEntry.
        /// </summary>
        private string NormalizePath(string path)
        {
            try
            {
                var fullPath = System.IO.Path.GetFullPath(new Uri(path).LocalPath);
                return fullPath.EndsWith(@"\") ? fullPath : fullPath + @"\";
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Decides access from the folder's access rules rather than by opening it. Being unable to
        /// read the rules means NeedPermission, and any other failure, such as a missing folder,
        /// means NotExist.
        /// </summary>
        private FolderState CheckFolder(string path)
        {
            try
            {
                bool allow = false;
                bool deny = false;

                try
                {
                    var security = Directory.GetAccessControl(path);

                    if (security == null)
                    {
                        return FolderState.NotExist;
                    }
                    
                    // Explicit and inherited rules are both read, with identities as security
                    // identifiers so they can be compared with the current user's SID and group
                    // SIDs.
                    var rules = security.GetAccessRules(true, true, typeof(SecurityIdentifier));

                    if (rules == null)
                    {
                        return FolderState.Inaccessible;
                    }
                    
                    // A rule counts only if it carries all of these read bits. For example, a rule
                    // granting or denying only ListDirectory is ignored.
                    const int FileSystemReadRights =
                        (int)FileSystemRights.Read
                        | (int)FileSystemRights.ListDirectory
                        | (int)FileSystemRights.ReadExtendedAttributes
                        | (int)FileSystemRights.ReadAttributes;

                    var identity = WindowsIdentity.GetCurrent();

                    // does the rule matter at all?
                    foreach (FileSystemAccessRule rule in rules)
                    {
                        // Rules for accounts that are neither the current user nor one of the
                        // user's groups do not affect access.
                        if (!rule.IdentityReference.Equals(identity.User) && !identity.Groups.Contains(rule.IdentityReference))
                        {
                            continue;
                        }
                        if ((FileSystemReadRights & (int) rule.FileSystemRights) == FileSystemReadRights)
                        {
                            if (rule.AccessControlType == AccessControlType.Allow)
                            {
                                allow = true;
                            }
                            else if (rule.AccessControlType == AccessControlType.Deny)
                            {
                                deny = true;
                            }
                        }
                    }

                    // A single qualifying deny outweighs any number of allows. Having no
                    // qualifying allow also means NeedPermission.
                    return allow && !deny ? FolderState.Exist : FolderState.NeedPermission;

                }
                catch (UnauthorizedAccessException)
                {
                    return FolderState.NeedPermission;
                }
                catch (Exception)
                {
                }

                return FolderState.NotExist;
            }
            catch (Exception)
            {
                return FolderState.NotExist;
            }
        }
    }

    /// <summary>
    /// One drive in the drop-down. AddPath and RemovePath match Text against normalized paths
    /// without regard to case.
    /// </summary>
    public class DriveDropDownItem
    {
        public DriveDropDownItem()
        {
            IsSelected = new NotifyObject<bool>();
        }

        public string Text { get; set; }
        public NotifyObject<bool> IsSelected { get; set; }
    }

    /// <summary>
    /// One entry in the selected-paths list, with its own Remove button.
    /// </summary>
    public class SelectedPath
    {
        public SelectedPath()
        {
            RemoveButton = new ButtonObject();
            RemoveButton.Text = "Remove";
        }

        /// <summary>
        /// The wrapper passes this instance to the callback, so one handler can serve every entry.
        /// With a null callback, the button does nothing.
        /// </summary>
        public void AddCommand(Action<SelectedPath> command)
        {
            RemoveButton.SetCommand(x => {
                command?.Invoke(this);
            });
        }

        public string Name { get; set; }
        public ButtonObject RemoveButton { get; set; }
        /// <summary>
        /// The verified credentials used when the path was added, or null if none were needed.
        /// </summary>
        public ICredentialResult CredentialResult { get; set; }
    }
}
