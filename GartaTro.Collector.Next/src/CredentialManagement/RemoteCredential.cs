/*
 * Holds one set of login credentials for a remote connection, together with its SSH elevation
 * method and communication protocol. The copying constructor builds a new set from an existing
 * one: it passes each source credential, with the given secrets vault, to the Credential
 * constructor, and copies the two strings as they are. The set's Id comes from its first
 * credential, so the order of Credentials decides it, and an empty list yields Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.CredentialManagement
{
  /// <summary>
  /// Remote credential.
  /// </summary>
  public class RemoteCredential
	{

		/// <summary>
		/// Initializes a new instance of the <see cref="RemoteCredential"/> class.
		/// </summary>
		public RemoteCredential()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="RemoteCredential"/> class.
		/// </summary>
		/// <param name="secrets">The secrets.</param>
		/// <param name="remoteCredential">The remote credential.</param>
		public RemoteCredential(ISecretsVault secrets, RemoteCredential remoteCredential)
		{
			// Credentials are wrapped in the source order, so the copy keeps the same Id; a null
			// source Credentials list makes Select throw ArgumentNullException.
			List<ICredential> removeCredentials = remoteCredential.Credentials
				.Select(credential => new Credential(secrets, credential)).Cast<ICredential>().ToList();

			// ToList made a new list, so adding or removing entries later does not change the
			// source set's list.
			Credentials = removeCredentials; 
			SshElevationMethod = remoteCredential.SshElevationMethod;
			CommunicationProtocol = remoteCredential.CommunicationProtocol;
		}

		/// <summary>
		/// The Id of the first Credential in the set or an Empty GUID.
		/// </summary>
		/// <value>The identifier.</value>
		public Guid Id => Credentials.FirstOrDefault()?.Id ?? Guid.Empty;

		/// <summary>
		/// Gets or sets the Credentials.
		/// </summary>
		/// <value>The Credentials.</value>
		public List<ICredential> Credentials { get; set; }

		/// <summary>
		/// Gets or sets the SSH elevation method.
		/// </summary>
		/// <value>The SSH elevation method.</value>
		public string SshElevationMethod { get; set; }

		/// <summary>
		/// Gets or sets the communication protocol.
		/// </summary>
		/// <value>The communication protocol.</value>
		public string CommunicationProtocol { get; set; }
	}
}
