/*
 * Asks the user for credentials through a pluggable provider and can hand the first answer back
 * for later targets. Providers are classes marked with CredentialProviderAttribute; they are found
 * by reflection and looked up by CredentialTypes. The attribute also states whether earlier
 * credentials may be reused. Callers pick a provider with SetCurrentConnection, call
 * GetCredentials for each target, and call ResetConnection between runs.
 */
using SeltaRio.Models.DataModels;
using SeltaRio.Utility.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SeltaRio.Helper
{
    public sealed class CredentialsHelper : SingeltonBase<CredentialsHelper>, ICredentials
    {
        #region members
        private ICredentialsProvider _currentProvider;
        private bool _canUsePreviousCredentials;
        private string _userName = string.Empty;
        
        /// <summary>
        /// Built on first use, so the assembly is scanned once. Two classes with the same
        /// CredentialTypes value would make ToDictionary throw.
        /// </summary>
        private readonly Lazy<Dictionary<CredentialTypes, Type>> CredentialTypeDict = new Lazy<Dictionary<CredentialTypes, Type>>(() => GetCredentialTypeDict());
        #endregion
        #region props
        public CredentialsResponseModel PreviousCredentials { get; set; }
        public bool Retry { get; set; }
        public bool UsePreviousCredentials { get; set; }
        #endregion

        private static Dictionary<CredentialTypes, Type> GetCredentialTypeDict()
        {
            // Only an attribute declared on the class itself counts, since inherit is false, and
            // the class must implement ICredentialsProvider.
            return Assembly.GetExecutingAssembly().GetTypes()
                            .Where(w => w.GetCustomAttribute(typeof(CredentialProviderAttribute), false) != null && typeof(ICredentialsProvider).IsAssignableFrom(w))
                            .Select(s => s).ToDictionary(d => ((CredentialProviderAttribute)d.GetCustomAttribute(typeof(CredentialProviderAttribute), false)).CredentialType, d => d);
        }

        public void SetCurrentConnection(ICredentialsProvider provider, bool canUsePrevious = false)
        {
            _currentProvider = provider;
            _canUsePreviousCredentials = canUsePrevious;
        }

        public void SetCurrentConnection(CredentialTypes type, bool? overrideCanUsePrevious = null)
        {
            Type credentialType = CredentialTypeDict.Value.Where(w => w.Key == type).FirstOrDefault().Value;

            // A null override lets the attribute decide. For example, WindowsModal allows reuse
            // and Sudo does not.
            if (overrideCanUsePrevious == null)
                _canUsePreviousCredentials = ((CredentialProviderAttribute)credentialType.GetCustomAttribute(typeof(CredentialProviderAttribute), false)).AllowPreviousCredentials;
            else
                _canUsePreviousCredentials = overrideCanUsePrevious.Value;

            // A new provider instance is created on every call, using its parameterless
            // constructor.
            _currentProvider = (ICredentialsProvider)Activator.CreateInstance(credentialType);
        }

        /// <summary>
        /// Also clears the reuse state, so the next GetCredentials call prompts again.
        /// </summary>
        public void ResetConnection()
        {
            _currentProvider = null;
            UsePreviousCredentials = false;
            _userName = string.Empty;
            PreviousCredentials = null;
            Retry = false;
            _canUsePreviousCredentials = false;
        }

        public CredentialsResponseModel GetCredentials(string targetDisplayName, string cachedUsername, bool passwordIsCached, bool showSslWarning = false)
        {
            CredentialsResponseModel credResponseModel = null;

            if (_currentProvider != null)
            {
                // On a retry the name typed last time is kept. Otherwise, or when nothing has been
                // typed yet, the cached name fills the prompt.
                if (!Retry || string.IsNullOrEmpty(_userName))
                    _userName = cachedUsername;

                // Reuse happens when the provider allows it or when errors are being ignored, and
                // only if credentials have been stored. UsePreviousCredentials tells the caller
                // that no prompt was shown.
                if (_canUsePreviousCredentials || SingeltonBase<ConnectionHelper>.Instance.IgnoreErrors)
                {
                    if (PreviousCredentials != null)
                    {
                        UsePreviousCredentials = true;
                        return PreviousCredentials;
                    }
                }

                credResponseModel = _currentProvider.GetCredentials(_userName, passwordIsCached, targetDisplayName, showSslWarning);

                // Only the first answer is stored, and only when the provider allows reuse. With
                // IgnoreErrors alone nothing is stored, so every target prompts.
                if (PreviousCredentials == null && _canUsePreviousCredentials)
                    PreviousCredentials = credResponseModel;

                // Remembered so that a retry fills in what the user typed.
                _userName = credResponseModel.UserName;

                return credResponseModel;
            }
            // Returns null when no provider has been selected.
            return null;
        }
    }
}
