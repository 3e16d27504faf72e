/*
 * Adapts collector-library credentials to the tool's ICredential by wrapping each one in
 * CredentialWrapper. RemoteCredentialWrapper uses the list overload.
 */
using System.Collections.Generic;
using System.Linq;
using GartaTro.GenAI.DomainObjects;
using GartaTro.GenAI.DomainObjects.Impl;

using IEngCredential = GartaTro.Collector.Next.Interfaces.ICredential;

namespace GartaTro.GenAI.Infrastructure.ExtensionMethods
{
    internal static class CredentialExtensions
    {
        internal static ICredential ToDomainObject(this IEngCredential credential)
        {
            return new CredentialWrapper(credential);
        }

        internal static List<ICredential> ToDomainObject(this List<IEngCredential> credentials)
        {
            // ToList wraps every credential immediately, so each password is fetched here.
            return credentials.Select(credential => credential.ToDomainObject()).ToList();
        }
    }
}
