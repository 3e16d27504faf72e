using GartaTro.AssetType.Kubernetes.Config;
using GartaTro.AssetType.Kubernetes.DataModel;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Kubernetes.Helpers;
using GartaTro.AssetType.Kubernetes.Models;
using GartaTro.AssetType.Kubernetes.Resources;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Kubernetes
{
   [AdaptorConfig(
       "KUBERNETES",
       "GartaTro.AssetType.Kubernetes",
       "GartaTro Collector asset type collector implementation for Kubernetes",
       AdaptorFlag.None,
       null,
       @"{'ConfigClass':'GartaTro.AssetType.Kubernetes.Config.KubernetesConfig, GartaTro.AssetType.Kubernetes, Version=1.0.0.0', 
                       'GatherTypes':[
                        {'GatherType':'configOptions', 'OptionsClass':'GartaTro.AssetType.Kubernetes.Config.KubernetesGatherOptions, GartaTro.AssetType.Kubernetes, Version=1.0.0.0'},
                        {'GatherType':'config', 'OptionsClass': null}
                       ]
                      }")]
   public class KubernetesAdaptor : AssetAdaptorBase
   {
      private readonly KubernetesInformation _info;
      private readonly KubernetesConfig _config;
      private KubernetesGatherOptions _options;
      private List<KubernetesTargetConfig> _targets = new List<KubernetesTargetConfig>(); 
      private Dictionary<string, KubeConfig> _targetKubeConfigs;

      //Constructor with only assetType and config as parameters
      public KubernetesAdaptor(IAssetTypeInformation assetType, KubernetesConfig config) : this (assetType, config, null)
      {
      }    

      //Custom constructor passing a mock connector for tests
      public KubernetesAdaptor(IAssetTypeInformation assetType, KubernetesConfig config, IKubernetesConnector connector) : base(assetType, null)
      {
         // ConfigFiles is required because it is parsed right away below.
         Enforce.NotNull(config, nameof(config));
         Enforce.NotNull(config.ConfigFiles, nameof(config.ConfigFiles));

         _info = new KubernetesInformation();
         _config = config;
         TargetFolder = "Collection";			 
         //First we process all the config files
         _targetKubeConfigs = ParseConfigEntries(config.ConfigFiles);

		 Trace.Debug("New instance of KubernetesAdaptor created.");
      }

      protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
      {
         cancellationToken.ThrowIfCancellationRequested();

		 Trace.Debug("Initializing Kubernetes Adaptor...");

         // The handler is set for two steps, but only one step is reported before Complete.
         var stepHandler = new StepProgressHandler(progress, 2, Trace);
         stepHandler.NextStepProgress("Validating Kubeconfig files");
         Trace.Debug("Kubernetes Adaptor is initialized.");
         stepHandler.Complete();
         // The result is the per-file cluster and user listing built in the constructor.
         return JObject.FromObject(_info);
      }

      public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
      {
         //This should be the default callback when user didn't provide one
         if (_options != null && _options.OnClusterUpdate == null) {
            _options.OnClusterUpdate = callbackAction =>
            {
               Trace.Debug($"Received update {callbackAction.Cluster}");
            };
         }
         cancellationToken.ThrowIfCancellationRequested();						 
		 Trace.Info("Collecting Configuration...");                  
         // There is one progress slot per target; each job takes its own slot.
         var concurrentProgress = new ConcurrentProgressHandler(progressReport, _targets.Count, Trace);
         var jobs = new List<Task>();
         var kubernetesTargets = new List<KubernetesTarget>();
         try
         {
            foreach (KubernetesTargetConfig target in _targets)
            {
               KubernetesTarget kubernetesTarget = new KubernetesTarget(
                  Trace, 
                  target,
                  null);
               kubernetesTargets.Add(kubernetesTarget);
               jobs.Add(kubernetesTarget.Run(concurrentProgress.NextJobProgress(), _options.OnClusterUpdate, cancellationToken));
            }
            await Task.WhenAll(jobs);
         }
         catch (Exception)
         {
            throw;
         }
         finally
         {
            // Inventories are still handed to the consumer when a job fails or the token is
            // cancelled, so partial results are saved before the exception propagates.
            await AddToConsumer(kubernetesTargets, consumer, cancellationToken);
         }
         concurrentProgress.Complete(Language.GatherAsync_Complete);

         // Check if we have any inventory that doesn't have an error
         if (kubernetesTargets
             .Select(t => t.Inventory)
             .Any(i => i.Status != "Error"))
         {
			 Trace.Info("Configuration Collected successfully.");
         }
         else
         {
			 Trace.Info("Configuration Collected ended with errors.");
         }
      }

      public async Task GatherAsync(KubernetesGatherOptions options, IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
      {
         cancellationToken.ThrowIfCancellationRequested();
         // Options and targets must be set before the base overload runs, because it reads
         // _options and _targets.
         _options = options;         
         _targets = ValidateClusters(options.Clusters, options.OnClusterUpdate);         
         await GatherAsync(consumer, progressReport, cancellationToken);
      }

      /// <summary>
      /// Parses all kubeconfigs, records their clusters and users in _info and returns them keyed by entry id
      /// </summary>
      /// <param name="entries"></param>
      private Dictionary<string, KubeConfig> ParseConfigEntries(IEnumerable<KubernetesConfigEntry> entries)
      {
         var configDictionary = new Dictionary<string, KubeConfig>();
         var clusters = new List<string>();
         foreach (var entry in entries)
         {            
            try
            {
               //Here we parse the remote file into a KubeConfig object
               var yamlFile = YamlDeserializer.ParseYamlFile(entry.Content);

               //At this point we have the config and we can save it for later use
               configDictionary.Add(entry.Id, yamlFile);

               KubeConfigInformation kubeInfo = new KubeConfigInformation();
               // A server already listed by an earlier file is skipped here, so each server
               // appears only once across all entries in _info. Within this entry every cluster
               // lists all of the file's users, not only the users tied to that cluster by a
               // context.
               kubeInfo.Clusters = yamlFile.Clusters.Where(c => !clusters.Contains(c.Cluster.Server)).Select(x => new KubernetesClusterInformation
               {
                  ClusterName = x.Name,
                  ClusterServer = x.Cluster?.Server,
                  ClusterUsers = yamlFile.Users?.Select(u => new ClusterUser()
                  {
                     Name = u.Name,
                     AuthenticationMethod = GetAuthenticationMethod(u.User)
                  }).ToList()
               }).ToList();
               clusters.AddRange(kubeInfo.Clusters.Select(x => x.ClusterServer));
               _info.Resources.Add(entry.Id, kubeInfo);
            }
            catch (Exception e)
            {
               // A file that fails to parse still gets an entry in _info carrying a warning. That
               // way every config entry id is reported.
               KubeConfigInformation kubeInfo = new KubeConfigInformation();
               kubeInfo.Warnings.Add("Error parsing kubeconfig file");
               _info.Resources.Add(entry.Id, kubeInfo);
            }
         }
         // Clean up memory allocation
         clusters.Clear();
         clusters = null;
         return configDictionary;
      }

      private List<KubernetesTargetConfig> ValidateClusters(List<string> ClusterServers, Action<KubernetesCallbackAction> OnClusterUpdate){         
         var targetConfigs = new List<KubernetesTargetConfig>();
         //For each cluster server, we get the cluster config, all contexts (which connects user-cluster) for that cluster, and all users
         foreach (var clusterServer in ClusterServers)
         {
            //This string will be used to keep track of cluster - user maps without a valid user
            string messageToLog = string.Empty;
            // This takes only the clusters with this server from every file that mentions it.
            // The Name, CaCertificate and insecure-skip-tls-verify choice of the target come from
            // the first of these clusters.
            var clusterConfigs = _targetKubeConfigs.Values
            .Where(kc => kc.Clusters.Any(c => c.Cluster?.Server == clusterServer))                  // YAML files that contain a Cluster with ClusterServer
            .SelectMany(c => c.Clusters)                                                            // All Clusters inside that file
            .Where(c => c.Cluster?.Server == clusterServer);                                        // Only the Clusters with ClusterServer

            var clusterNames = clusterConfigs
            .Select(c => c.Name)
            .Distinct();                                                                            // Get ALL clusters names                                                                      

            var allUsers = new List<NamedAuthInfo>();
            List<KubeConfig> kubeConfigs = _targetKubeConfigs.Values.Where(k=> k.Clusters.Any(c=> c.Cluster?.Server == clusterServer)).ToList();
            var usersInCluster = kubeConfigs
            .SelectMany(kc => kc.Contexts)                                                           // YAML files that contain a Context 
            .Where(c => c.Context != null && clusterNames.Contains(c.Context.Cluster))               // All contexts related with our cluster names above
            .Select(s => s.Context.User)                                                             // Which user names are in these contexts
            .Distinct();                                                                             // Distinct since multiple contexts might share the same user

            // Only users named in a context that points at one of the cluster names above are
            // kept. A user defined in the file but never used in such a context is left out.
            var users = kubeConfigs
            .SelectMany(kc => kc.Users)                                                              // YAML files that contain users                  
            .Where(a => usersInCluster.Contains(a.Name));                                            // Select all users related with our clusternames

            // Users from ClusterServers with no matching file still reach this check and get the
            // NoUsersInContextAndUsers status.
            if (users is null || !users.Any())
            {
               messageToLog = "No users in context and users in cluster";
               OnClusterUpdate(new KubernetesCallbackAction()
               {
                  Cluster = clusterServer,
                  Status = ClusterStatus.NoUsersInContextAndUsers,
               });
            }

            // These users only have file paths. LoadCredentialsFromFile fills Token or
            // ClientCertificateData and ClientKeyData on the same objects, which is why it must
            // run before the filter further down.
            var usersWithCreds = users
            .Where(u => !string.IsNullOrWhiteSpace(u.User.TokenFile) ||                             // Leave in only users that have a TokenFile under AuthInfo or                 
            (!string.IsNullOrWhiteSpace(u.User.ClientCertificate) &&                                // ClientCertificate + ClientKey paths
            !string.IsNullOrWhiteSpace(u.User.ClientKey)));

            //This variable helps loging to see how many users didn't have certificates
            var credentialLoadFailures = 0;
            // Each user whose file cannot be read is counted and logged, and the server is still
            // processed.
            if (usersWithCreds != null && usersWithCreds.Any())
            {
               foreach (var userWithCreds in usersWithCreds)
               {
                  var errorMessage = LoadCredentialsFromFile(userWithCreds);
                  if (!string.IsNullOrWhiteSpace(errorMessage))
                  {
                     credentialLoadFailures++;
                     Trace.Warn($"Server: {clusterServer} - {errorMessage}");
                  }
               }
            }
            if (users.Any())
            {
               // This filter runs after loading, so it accepts users whose credentials came from
               // files as well as users with inline token or certificate data.
               var usersWithTokenOrClientCert = users
               .Where(u => u.User.Token?.Length > 0 ||                                                                 // At this point users had everything to load from here     
               (u.User.ClientCertificateData?.Length > 0 && u.User.ClientKeyData?.Length > 0)).ToList(); // and load the certs into AuthInfo

               if (usersWithTokenOrClientCert is null || !usersWithTokenOrClientCert.Any())
               {
                  // This overwrites the earlier message, so ErrorMessage holds only the last
                  // problem found for the server.
                  messageToLog = "No users with valid auth method in cluster";
                  OnClusterUpdate(new KubernetesCallbackAction()
                  {
                     Cluster = clusterServer,
                     Status = ClusterStatus.NoUserWithValidAuthMethod,
                  }); 
               }
               else
               {
                  allUsers.AddRange(usersWithTokenOrClientCert);
               }
            }
            // Priority users come first. Example: bob, Admin, alice sorts to Admin, alice, bob.
            allUsers.Sort(SortUsers());
            targetConfigs.Add(new KubernetesTargetConfig()
            {
               Name = clusterConfigs.FirstOrDefault()?.Name,
               ServerAddress = clusterServer,
               CaCertificate = clusterConfigs.FirstOrDefault()?.Cluster?.CertificateAuthorityData,
               IgnoreServerCertificateErrors = _config.IgnoreServerCertificateErrors || clusterConfigs.FirstOrDefault()?.Cluster?.InsecureSkipTlsVerify == true,
               Users = allUsers.Any() ? allUsers : null,
               ErrorMessage = messageToLog,
            });            
         }
         return targetConfigs;
      }
      /// <summary>
      /// We load all files using the AuthInfo, if we find token or client cert we store it in AuthInfo
      /// For tokenFile we convert the text to a SecureString and store it at Token instead
      /// </summary>
      /// <param name="user"></param>
      private static string LoadCredentialsFromFile(NamedAuthInfo user)
      {
         string error = string.Empty;
         //Check for TokenFile first         
         if (!string.IsNullOrWhiteSpace(user.User.TokenFile))
         {
            //Load token into authInfo
            if (File.Exists(user.User.TokenFile))
            {
               var sourceToken = File.ReadAllText(user.User.TokenFile);
               // The token file text, without its trailing newline, is copied character by character
               // into a SecureString. The loaded value replaces Token on the shared AuthInfo, so the
               // check below sees it.
               user.User.Token = sourceToken.Trim().Aggregate(new SecureString(), (ss, ch) => { ss.AppendChar(ch); return ss; });
            }
            else
            {
               error = $"User {user.Name} token file is not accessible";
            }
         }
         //Check for ClientCertificate
         else if (!string.IsNullOrWhiteSpace(user.User.ClientCertificate) || !string.IsNullOrWhiteSpace(user.User.ClientKey))
         {            
            if (File.Exists(user.User.ClientCertificate))
            {
               //Load clientCert into authInfo, base64-encoded like client-certificate-data
               var sourceClientCert = Convert.ToBase64String(File.ReadAllBytes(user.User.ClientCertificate));
               user.User.ClientCertificateData = sourceClientCert.Aggregate(new SecureString(), (ss, ch) => { ss.AppendChar(ch); return ss; });
            }
            else
            {
               error = $"User {user.Name} client certificate file is not accessible";
            }
            if (File.Exists(user.User.ClientKey))
            {
               //Load clientKey into authInfo, base64-encoded like client-key-data
               var sourceClientKey = Convert.ToBase64String(File.ReadAllBytes(user.User.ClientKey));
               user.User.ClientKeyData = sourceClientKey.Aggregate(new SecureString(), (ss, ch) => { ss.AppendChar(ch); return ss; });
            }
            else
            {
               error = $"User {user.Name} client key file is not accessible";
            }
         }
         return error;
      }

      /// <summary>
      /// Inline credentials win over file paths. At parse time token files have not been loaded
      /// yet, so a file-based user reports TokenFile or ClientCertificateFiles here.
      /// </summary>
      private AuthenticationMethod GetAuthenticationMethod(AuthInfo user)
      {
         // Priority order: BearerToken → X509Certificate → Basic → AuthProviders → TokenFile → ClientCertificateFiles → NoAuthentication

         if (user.Token != null && user.Token.Length > 0)
         {
            return AuthenticationMethod.BearerToken;
         }
         else if (user.ClientCertificateData != null && user.ClientCertificateData.Length > 0
            && user.ClientKeyData != null && user.ClientKeyData.Length > 0)
         {
            return AuthenticationMethod.X509Certificate;
         }
         else if (!String.IsNullOrWhiteSpace(user.Username) && user.Password != null && user.Password.Length > 0)
         {
            return AuthenticationMethod.Basic;
         }
         else if (user.AuthProvider != null)
         {
            return AuthenticationMethod.AuthProviders;
         }
         else if (!string.IsNullOrWhiteSpace(user.TokenFile))
         {
            return AuthenticationMethod.TokenFile;
         }
         else if (!string.IsNullOrWhiteSpace(user.ClientKey) && !string.IsNullOrWhiteSpace(user.ClientCertificate))
         {
            return AuthenticationMethod.ClientCertificateFiles;
         }
         // Base case
         else
         {
            return AuthenticationMethod.NoAuthentication;
         }
      }

      /// <summary>
      /// Sorts the users in the Kubeconfig so that we can select administrator or admin to read the Discovery endpoint
      /// </summary>
      /// <returns></returns>
      private IComparer<NamedAuthInfo> SortUsers()
      {
         return Comparer<NamedAuthInfo>.Create((x, y) =>
         {
            // The name is compared in lower case, so Admin and ADMINISTRATOR also count as
            // priority users.
            var priorityUsers = new List<string> { "administrator", "admin" };

            // Check if users are in the priority list
            bool xIsPriority = priorityUsers.Contains(x.Name.ToLower());
            bool yIsPriority = priorityUsers.Contains(y.Name.ToLower());

            // Custom sorting logic
            if (xIsPriority && !yIsPriority)
               return -1; // x comes first
            if (yIsPriority && !xIsPriority)
               return 1;  // y comes first

            // Default alphabetical comparison
            return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
         });
      }

      private async Task AddToConsumer(List<KubernetesTarget> targets, IManifestConsumer consumer, CancellationToken cancellationToken)
      {
         var allInventories = targets.Select(t => t.Inventory);
         // If no inventory has any node, nothing is added. Otherwise every inventory is added,
         // including empty or failed ones.
         if (!allInventories.Any(i => i.Nodes.Count > 0))
         {
            return;
         }

         int counter = 0;
         foreach (KubernetesInventory inventory in allInventories)
         {
            // Files are numbered in target order: inventory_0.json, inventory_1.json, and so on.
            await consumer.Add(await MakeManifestEntry<TempFile>($"inventory_{counter++}.json", JObject.FromObject(inventory)), cancellationToken);
         }
      }
   }
}
