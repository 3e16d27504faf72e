/*
 * Defines the attribute that links a credential provider class to a CredentialTypes value and its
 * reuse rule, along with the providers themselves. Each provider opens its own modal dialog, which
 * fills a CredentialsResponseModel through an out parameter, and returns that model.
 * CredentialsHelper finds these classes through the attribute. A new provider therefore needs the
 * attribute and a parameterless constructor.
 */
using SeltaRio.Controllers.Modals.CredentialsControllers;
using SeltaRio.Models.DataModels;
using SeltaRio.Utility.Enums;
using System;

namespace SeltaRio.Helper
{
    /// <summary>
    /// Allowed once per class. CredentialsHelper reads it without inheritance, so each subclass
    /// must declare its own.
    /// </summary>
    [AttributeUsage(validOn: AttributeTargets.Class, AllowMultiple = false)]
    public class CredentialProviderAttribute : Attribute
    {
        public CredentialTypes CredentialType { get; private set; }
        public bool AllowPreviousCredentials { get; private set; }
        public CredentialProviderAttribute(CredentialTypes credentialType, bool allowPreviousCredentials)
        {
            CredentialType = credentialType;
            AllowPreviousCredentials = allowPreviousCredentials;
        }
    }

    public abstract class CredentialsBase : ICredentialsProvider
    {
        protected CredentialsHelper CredentialsInstance => SingeltonBase<CredentialsHelper>.Instance;
        /// <summary>
        /// Each dialog overwrites this field through its out argument, so the caller receives the
        /// model the dialog produced rather than this initial empty one.
        /// </summary>
        protected CredentialsResponseModel _creds = new CredentialsResponseModel();

        public abstract CredentialsResponseModel GetCredentials(string userName, bool passwordIsCached, string targetDisplayName, bool showSslWarning = false);
    }

    /// <summary>
    /// True lets CredentialsHelper hand the first answer to later targets without prompting again.
    /// </summary>
    [CredentialProvider(CredentialTypes.WindowsModal, true)]
    public sealed class WindowsCredentials : CredentialsBase
    {
        public override CredentialsResponseModel GetCredentials(string userName, bool passwordIsCached, string targetDisplayName, bool showSslWarning = false)
        {
            new CredentialsController(userName, passwordIsCached, targetDisplayName, showSslWarning).OpenModal(out _creds);

            return _creds;
        }
    }

    [CredentialProvider(CredentialTypes.LinuxModal, true)]
    public sealed class LinuxCredentials : CredentialsBase
    {
        public override CredentialsResponseModel GetCredentials(string userName, bool passwordIsCached, string targetDisplayName, bool showSslWarning = false)
        {
            // The Linux dialog takes no SSL-warning flag, so showSslWarning has no effect here.
            new LinuxCredentialsController(userName, passwordIsCached, targetDisplayName).OpenModal(out _creds);

            return _creds;
        }
    }

    [CredentialProvider(CredentialTypes.UnityService, false)]
    public sealed class UnityCredentials : CredentialsBase
    {
        public override CredentialsResponseModel GetCredentials(string userName, bool passwordIsCached, string targetDisplayName, bool showSslWarning = false)
        {
            // This dialog receives none of the arguments, and reuse is turned off for this type.
            new Controllers.Modals.ConnectToArrayControllers.UnityServiceController().OpenModal(out _creds);

            return _creds;
        }
    }

    [CredentialProvider(CredentialTypes.Sudo, false)]
    public sealed class SudoCredentials : CredentialsBase
    {
        public override CredentialsResponseModel GetCredentials(string userName, bool passwordIsCached, string targetDisplayName, bool showSslWarning = false)
        {
            // Only the cache flag and the target name reach this dialog; the user name is not
            // passed.
            new SudoPasswordController(passwordIsCached, targetDisplayName).OpenModal(out _creds);

            return _creds;
        }
    }

    [CredentialProvider(CredentialTypes.ActiveDirectory, false)]
    public sealed class ActiveDirectoryCredentials : CredentialsBase
    {
        public override CredentialsResponseModel GetCredentials(string userName, bool passwordIsCached, string targetDisplayName, bool showSslWarning = false)
        {
            // This dialog gets the user name and the cache flag but not the target name or the SSL
            // flag.
            new ADCredentialsController(userName, passwordIsCached).OpenModal(out _creds);

            return _creds;
        }
    }
}
