/*
 * Tracks which drives or folders will be scanned and checks each folder before accepting it.
 * SelectFileSystem switches between the drive, path and import-file modes. AddPath normalizes a
 * path and rejects blanks, duplicates and a full list. It then reads the folder's access rules
 * through CheckFolder and, when permission is needed, prompts for credentials and tests them
 * through a network connection or impersonation before recording the path. RemovePath reverses
 * this and keeps the drive dropdown, the counters and the Add button in step. The last credentials
 * that worked prefill the next prompt.
 */
using Collector.UI.Common.Enum;
using SeltaRio.Utility.CustomObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using GartaTro.AssetType.Dossier.Orchestrator.Utility;
using GartaTro.Collector.Common.Helper;

namespace SeltaRio.Models.ViewModels.Collectors.Dossier
{
    [ExcludeFromCodeCoverage]
    public class FileSystemSelectViewModel
    {
        /// <summary>
        /// Credentials from the most recent successful AddPath, used only to prefill the next
        /// prompt. Every successful add overwrites it, with null when no prompt was needed, so a
        /// later prompt then starts blank.
        /// </summary>
        private WinCredentialsUi.ICredentialResult _previousSuccessfulCredentials;

        /// <summary>
        /// Only the counters, the mode and the selection flags are created here. The buttons,
        /// PathTextBox, DrivesDropDown, PathsSelected and TotalDrivesPathSelectedDisplayText stay
        /// null until the owner assigns them, and AddPath, RemovePath and SelectFileSystem read
        /// them without null checks.
        /// </summary>
        public FileSystemSelectViewModel()
        {
            TotalDrivePathsSelected = new NotifyObject<int> { Value = 0 };
            TotalDrivesSelected = new NotifyObject<int>();
            SelectedFileSystemType = new NotifyObject<FileSystemScans>
            {
                Value = FileSystemScans.SelectDrives
            };
            ShowDrivesDropDown = new NotifyObject<bool>();
            AllSelected = new NotifyObject<bool>();
            PartialSelected = new NotifyObject<bool>();
            // The screen starts with nothing selected, so NoneSelected is the only selection flag
            // set to true.
            NoneSelected = new NotifyObject<bool> { Value = true };
        }

        /// <summary>
        /// Appears here only in the displayed count text, such as "3 of 20" when MaxPaths is 20 and
        /// three paths are listed.
        /// </summary>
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
        /// Disables the button of the mode being entered and enables the other two, so only modes
        /// that are not already active can be chosen. Any unlisted value takes the SelectDrives
        /// branch through the shared default label. SelectedFileSystemType is set last, after the
        /// buttons.
        /// </summary>
        public void SelectFileSystem(FileSystemScans scan)
        {
            switch (scan)
            {
                default:
                case FileSystemScans.SelectDrives:
                    // disable buttons
                    SelectDrivesButton.IsDisabled.Value = true;
                    SelectPathsButton.IsDisabled.Value = false;
                    ImportFileButton.IsDisabled.Value = false;
                    break;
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
            }

            SelectedFileSystemType.Value = scan;
        }

        /// <summary>
        /// Returns one FolderResults value and changes state only on Success. The checks run from
        /// cheapest to costliest: an unparseable or blank path, a path already listed, a full list,
        /// then the folder's access rules and, if needed, a credential prompt, so a duplicate never
        /// triggers a prompt.
        /// </summary>
        public FolderResults AddPath(string path)
        {
            // Normalize path
            var normalizedPath = NormalizePath(path);

            // Check for empty path
            if (string.IsNullOrWhiteSpace(normalizedPath))
            {
                // NormalizePath returns null for anything it cannot parse, including relative
                // strings such as "Data", which the Uri constructor rejects.
                return FolderResults.FailedInvalidPath;
            }

            // Check if path selected
            if (PathsSelected.Any(a => a.Name.Equals(normalizedPath, StringComparison.InvariantCultureIgnoreCase)))
            {
                // The comparison is case-insensitive on the normalized form, so "c:\data" matches
                // an existing "C:\Data\".
                return FolderResults.FailedAlreadySelected;
            }

            // Check if hit max paths
            if (PathsSelected.Count() >= 20)
            {
                // Once 20 entries are listed, the next add is refused.
                return FolderResults.MaxPaths;
            }

            // Stays null for folders that need no credentials; that null is later stored on the
            // SelectedPath only, so the prefill field keeps the last credentials used.
            WinCredentialsUi.ICredentialResult credentialResult = null;
            
            // Inaccessible, which CheckFolder returns when the access-rule list is null, reaches
            // the default branch and is reported as an invalid path.
            var folderState = CheckFolder(normalizedPath);

            switch (folderState)
            {
                case FolderState.Exist:
                    break;
                case FolderState.NotExist:
                    return FolderResults.FailedInvalidPath;
                case FolderState.NeedPermission:
                    
                    // The prompt is parented to the currently active window through its native
                    // handle, prefilled with the last working username and password, and offers an
                    // unchecked save box.
                    var windowHandle = new System.Windows.Interop.WindowInteropHelper(AppRunner.WindowManager.GetCurrentlyActiveWindow()).Handle;
                    credentialResult =
                        WinCredentialsUi.PromptForGenericCredentials(
                            windowHandle,
                            $"Please provide username and password credentials below for path:\n\n{normalizedPath}", 
                            "GartaTro Dossier",
                            _previousSuccessfulCredentials?.Username,
                            _previousSuccessfulCredentials?.Password,
                            WinCredentialsUi.CredentialSaveOption.ShowSaveCheckBoxUnchecked);
                    
                    // A null result means the dialog was dismissed. An empty password is rejected
                    // next, before any connection or impersonation attempt.
                    if (credentialResult == null)
                    {
                        return FolderResults.FailedCanceled;
                    }

                    if (credentialResult.Password.Length == 0)
                    {
                        return FolderResults.FailedInvalidCredential;
                    }

                    try
                    {
                        // A blank username falls back to the current Windows user, but only the
                        // impersonation branch uses this value.
                        var username = string.IsNullOrWhiteSpace(credentialResult.Username) ? Environment.UserName : credentialResult.Username;
                        
                        // Check if this is a UNC path (network path starting with \\)
                        var isUncPath = new Uri(normalizedPath).IsUnc;
                        
                        // The network-connection branch is taken only when a username was typed
                        // and the normalized path is UNC, such as "\\server\share\". A UNC path
                        // with a blank username goes through impersonation under the current
                        // user's name instead.
                        if (!string.IsNullOrWhiteSpace(credentialResult.Username) && isUncPath)
                        {
                            // For UNC paths, use MPR to add network connection with credentials
                            try
                            {
                                AppRunner.Trace.Info("UNC path: " + path);
                                
                                // Add network connection via MPR
                                Mpr.AddNetworkConnection(
                                    path,
                                    string.IsNullOrWhiteSpace(credentialResult.Domain) 
                                        ? credentialResult.Username 
                                        : $"{credentialResult.Domain}\\{credentialResult.Username}",
                                    credentialResult.Password);
                                
                                // Test access
                                Directory.GetFiles(normalizedPath);
                            }
                            catch (Exception e)
                            {
                                // The finally block calls RemoveNetworkConnection on success and
                                // failure alike, including after this return.
                                AppRunner.Trace.Error("MPR network connection", e);
                                return FolderResults.FailedAccessIsDenied;
                            }
                            finally
                            {
                                // Remove network connection when done
                                Mpr.RemoveNetworkConnection(path);
                            }
                        }
                        else
                        {
                            // For local paths, use impersonation
                            ImpersonationHelper.Impersonate(credentialResult.Domain,
                                username,
                                credentialResult.Password,
                                () =>
                                {
                                    // The listing runs inside the ImpersonationHelper callback
                                    // with the given domain, username and password. Any exception
                                    // raised there reaches the outer catch, and the path is
                                    // refused.
                                    Directory.GetFiles(normalizedPath);
                                });
                        }
                    }
                        
                    catch (Exception e)
                    {
                        AppRunner.Trace.Error("Remote machine access failed", e);
                        return FolderResults.FailedAccessIsDenied;
                    }
                    break;
                default:
                    // Invalid Path
                    return FolderResults.FailedInvalidPath;
            }

            // Reached only for Exist or after a credential test passed. The entry's Remove button
            // is wired to RemovePath for this same entry.
            var selectedPath = new SelectedPath
            {
                Name = normalizedPath
            };
            selectedPath.AddCommand(x => { RemovePath(x); });

            // Store credentials if provided
            selectedPath.CredentialResult = credentialResult;

            // Store the credentials used and add path to list
            if (credentialResult != null)
            {
                _previousSuccessfulCredentials = credentialResult;
            }
            // The count and the display text are updated together with the list; for example, the
            // third path with MaxPaths 20 gives "3 of 20".
            PathsSelected.Add(selectedPath);
            TotalDrivePathsSelected.Value += 1;

            // update displayed number of paths
            TotalDrivesPathSelectedDisplayText.Value =
                $"{TotalDrivePathsSelected.Value} of {MaxPaths}";

            // The drive counter is only read here, not changed. When exactly one drive is counted,
            // the dropdown button caption reads "Selected drives".
            if (TotalDrivesSelected.Value == 1)
            {
                DrivesDropDownButton.UpdatableText.Value = "Selected drives";
            }

            // Mark drive in dropdown as selected if the path matches
            var existingDrive = DrivesDropDown.FirstOrDefault(a =>
                a.Text.Equals(normalizedPath, StringComparison.InvariantCultureIgnoreCase));
            
            // When the added path equals a dropdown drive's text, such as "C:\", that item is
            // ticked through AppRunner.BeginInvoke rather than directly; an item that is already
            // ticked is left alone.
            if (existingDrive != null && !existingDrive.IsSelected.Value)
            {
                AppRunner.BeginInvoke(() =>
                {
                    existingDrive.IsSelected.Value = true;
                });
            }

            // Successfully added Path
            return FolderResults.Success;
        }

        /// <summary>
        /// Ignores entries that are not in the list. If the path matches a dropdown drive that is
        /// still ticked, it only unticks that item and returns, leaving the list and counters
        /// unchanged on this call. An unticked or non-drive entry is removed: the drive counter
        /// drops for drives, the Add button is re-enabled, and the path count and its text go down
        /// by one.
        /// </summary>
        public void RemovePath(SelectedPath path)
        {
            if (!PathsSelected.Contains(path))
            {
                return;
            }

            var removedDrive = DrivesDropDown.FirstOrDefault(a =>
                a.Text.Equals(path.Name, StringComparison.InvariantCultureIgnoreCase));

            // If it is in the Drives Dropdown and still checked, uncheck it to keep the dropdown in sync
            if (removedDrive != null && removedDrive.IsSelected.Value)
            {
                removedDrive.IsSelected.Value = false;
                return;
            }

            // For example, removing the last counted drive takes TotalDrivesSelected from 1 to 0
            // and restores the "Select drives to scan" caption.
            if (removedDrive != null)
            {
                TotalDrivesSelected.Value -= 1;

                // remove drive letters text on drive dropdown button
                if (TotalDrivesSelected.Value == 0)
                {
                    DrivesDropDownButton.UpdatableText.Value = "Select drives to scan";
                }
            }


            // Check if greater than max paths after user ctrl z's out of deletion screen
            if (AddButton.IsDisabled.Value)
            {
                // enable add button
                AddButton.IsDisabled.Value = false;
            }

            PathsSelected.Remove(path);
            TotalDrivePathsSelected.Value -= 1;

            // update displayed number of paths
            TotalDrivesPathSelectedDisplayText.Value =
                $"{TotalDrivePathsSelected.Value} of {MaxPaths}";
        }

        /// <summary>
        /// Converts the input through a Uri to a local path, resolves it to an absolute path and
        /// ensures exactly one trailing backslash, so "C:\Data" and "C:\Data\" both become
        /// "C:\Data\". Any exception yields null, which AddPath treats as an invalid path.
        /// </summary>
        private string NormalizePath(string path)
        {
            try
            {
                var absolutePath = Path.GetFullPath(new Uri(path).LocalPath);
                return absolutePath.EndsWith(@"\") ? absolutePath : absolutePath + @"\";
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Decides from the folder's ACL alone, reading inherited and explicit rules for the current
        /// user and its groups. Any Read-granting Allow rule sets result and any Read-granting Deny rule sets
        /// deny, and only result without deny gives Exist. An UnauthorizedAccessException while
        /// reading the ACL means permission is needed; any other exception gives NotExist.
        /// </summary>
        private FolderState CheckFolder(string path)
        {
            try
            {
                bool result = false;
                bool deny = false;
                //Function will raise Exceptions obviously...
                var directory = new DirectoryInfo(path).GetAccessControl();
                if (directory == null)
                {
                    return FolderState.NotExist;
                }
                var accessRules = directory.GetAccessRules(
                    true, true, typeof(SecurityIdentifier));
                if (accessRules == null)
                {
                    return FolderState.Inaccessible;
                }
                var currentUser = WindowsIdentity.GetCurrent();
                foreach (FileSystemAccessRule rule in accessRules)
                {
                    //Go through the rules returned from the DirectorySecurity
                    var appliesToUser = rule.IdentityReference == currentUser.User
                        || (currentUser.Groups != null && currentUser.Groups.Contains(rule.IdentityReference));
                    if (appliesToUser && (FileSystemRights.Read & rule.FileSystemRights) == FileSystemRights.Read)
                    {
                        if (rule.AccessControlType == AccessControlType.Allow)
                        {
                            result = true;
                        }
                        else if (rule.AccessControlType == AccessControlType.Deny)
                        {
                            deny = true;
                        }
                    }
                }

                return (result && !deny) ? FolderState.Exist : FolderState.NeedPermission;
            }
            catch (UnauthorizedAccessException)
            {
                // Incorrect credentials could be entered
                return FolderState.NeedPermission;
            }
            catch (Exception)
            {
                // ignore
            }

            return FolderState.NotExist;
        }

        /// <summary>
        /// Inaccessible is returned only when the rule collection is null, and AddPath handles it
        /// in its default branch.
        /// </summary>
        public enum FolderState
        {
            Exist,
            NotExist,
            Inaccessible,
            NeedPermission,
        }
    }

    /// <summary>
    /// Text is compared case-insensitively with normalized paths, so it has to use the same form,
    /// such as "C:\" with a trailing backslash, to pair with a selected path.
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

    public class SelectedPath
    {
        public SelectedPath()
        {
            RemoveButton = new ButtonObject()
            {
                Text = "Remove"
            };
        }

        /// <summary>
        /// The button's own argument is ignored; the callback always receives this SelectedPath, so
        /// one RemovePath handler serves every entry.
        /// </summary>
        public void AddCommand(Action<SelectedPath> command)
        {
            RemoveButton.SetCommand(x =>
            {
                command?.Invoke(this);
            });
        }

        public string Name { get; set; }

        public ButtonObject RemoveButton { get; set; }
        
        /// <summary>
        /// Holds the credentials that passed the access test for this path, or null when none were
        /// needed.
        /// </summary>
        public WinCredentialsUi.ICredentialResult CredentialResult { get; set; }
    }
}
