/*
 * Builds the SSH credentials modal for a target. When the meta configuration lists a specific
 * enabled feature, it builds the two-step modal with the elevation choice and SSL warning;
 * otherwise it builds the legacy Linux credentials modal. For the newer modal, it turns the
 * optional elevation method string into the view model's starting state and carries over su
 * credentials only when su is the method.
 */
using System;
using System.Linq;
using System.Security;
using SshElevationMethod = GartaTro.GenAI.DomainObjects.SshElevationMethod;
using GartaTro.Collector.Next.Interfaces;
using SeltaRio.Utility.Enums;
using SeltaRio.Controls.Modals.CredentialsModals;

namespace SeltaRio.Common.SshLoginCredentials.Impl
{
    public class SshLoginCredentialsModalFactory : ISshLoginCredentialsModalFactory
    {
        private readonly IMetaConfiguration _metaConfiguration;
        public string CachedUsername { get; set; }
        public SecureString CachedPassword { get; set; }
        public SecureString CachedSudoPassword { get; set; }

        public string CachedSuUsername { get; set; }
        public SecureString CachedSuPassword { get; set; }

        public SshLoginCredentialsModalFactory(IMetaConfiguration metaConfiguration)
        {
            // A missing configuration fails at construction rather than on the first Get.
            _metaConfiguration = metaConfiguration ?? throw new ArgumentNullException(nameof(metaConfiguration));
        }

        public ISshLoginCredentialsModal Get(string targetDisplayName, string username, SecureString cachedPassword = null, string elevationMethod = null, string suUsername = null, SecureString suPassword = null, SslVerificationState sslVerificationState = SslVerificationState.Passed)
        {
            if (_metaConfiguration.EnabledFeatures.Contains("02-2026_8748_OP_SSH_ELEVATED_PRIVILEGE"))
            {
                var defaultElevationMethod = SshElevationMethod.None;
                if (!string.IsNullOrEmpty(elevationMethod))
                {
                    // Parsing ignores case, so "SUDO" and "sudo" both give Sudo; with no method
                    // given, the view model starts with None on the login step.
                    Enum.TryParse(elevationMethod, true, out defaultElevationMethod);
                }

                var sshCredsViewModel = new SshLoginCredentialsViewModel(targetDisplayName, username, cachedPassword, defaultElevationMethod, sslVerificationState);
                if (!string.IsNullOrEmpty(elevationMethod))
                {
                    // The caller's string, lower-cased, replaces the lower-cased name the
                    // constructor stored.
                    sshCredsViewModel.ElevationMethod = elevationMethod.ToLower();
                    // The su credentials are copied only for su, compared case-insensitively; for
                    // sudo they stay unset.
                    if (elevationMethod.ToLower() == "su")
                    {
                        sshCredsViewModel.SuUsername = suUsername;
                        sshCredsViewModel.SuPassword = suPassword;
                    }
                }

                return new SshLoginCredentialsModal(sshCredsViewModel);
            }

            // The legacy modal receives only the display name, username and password; the
            // elevation, su and SSL inputs are not passed to it.
            return new LinuxCredentialsModal(new LinuxCredentialsViewModel(targetDisplayName, username, cachedPassword));
        }

    }

}
