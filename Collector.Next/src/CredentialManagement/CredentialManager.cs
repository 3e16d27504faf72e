/*
 * Builds Credential objects bound to the session's secrets vault and this manager's security
 * context, using an InMemorySecretsVault when the session supplies none. MakeCredential awaits
 * storing the password before returning the new credential, while both GetCredential overloads
 * only construct a Credential from a username, id or secret id and complete at once.
 */
using Collector.Common.Interfaces;
using Collector.Common.Trace;
using Collector.Next.Interfaces;
using System;
using System.Security;
using System.Threading.Tasks;
using Collector.Next.SecretsVault;

namespace Collector.Next.CredentialManagement
{
	public class CredentialManager : ICredentialManager
	{
		public ISecretsVault Secrets { get; }
		public string SecurityContext { get; }
		public ICollectorSessionInformation Session { get; }

		protected ITrace Trace { get; }
		public CredentialManager(ICollectorSessionInformation session, string securityContext)
		{
			Enforce.NotNull(session, nameof(session));
			Session = session;
			Secrets = session.Secrets ?? new InMemorySecretsVault(Session);
			SecurityContext = securityContext;
			// Log entries are tagged with CredentialManager: followed by the security context.
			Trace = new ContextLogger(session?.Log, "CredentialManager:" + securityContext);

			Trace.Debug("Credential Manager Started.");
		}

		public async Task<ICredential> MakeCredential(string username, SecureString password)
		{
			var newCredential = new Credential(Secrets, SecurityContext, username);
			await newCredential.SetPassword(password);
			return newCredential;
		}

		public Task<ICredential> GetCredential(string username, Guid id)
		{
			var credential = new Credential(Secrets, SecurityContext, username, id);
			return Task.FromResult<ICredential>(credential);
		}

		public Task<ICredential> GetCredential(string usernameOrSecretId)
		{
			var credential = new Credential(Secrets, SecurityContext, usernameOrSecretId);
			return Task.FromResult<ICredential>(credential);
		}
	}
}
