namespace GartaTro.AssetType.Ssh.Resources
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class Language
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Language()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("GartaTro.AssetType.Ssh.Resources.Language", typeof(Language).Assembly);
                }

                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }

            set
            {
                resourceCulture = value;
            }
        }

        internal static string AssetTypeDescription => ResourceManager.GetString("AssetTypeDescription", resourceCulture);

        internal static string Authentication_Failed => ResourceManager.GetString("Authentication_Failed", resourceCulture);

        internal static string CollectPerformanceException => ResourceManager.GetString("CollectPerformanceException", resourceCulture);

        internal static string Connect_Exception => ResourceManager.GetString("Connect_Exception", resourceCulture);

        internal static string Connect_TimedOut => ResourceManager.GetString("Connect_TimedOut", resourceCulture);

        internal static string Executing_Command_Step => ResourceManager.GetString("Executing_Command_Step", resourceCulture);

        internal static string Executing_Sudo_Command_step => ResourceManager.GetString("Executing_Sudo_Command_step", resourceCulture);

        internal static string GatherAsync_Complete => ResourceManager.GetString("GatherAsync_Complete", resourceCulture);

        internal static string GatherAsync_Downloading_Archive => ResourceManager.GetString("GatherAsync_Downloading_Archive", resourceCulture);

        internal static string GatherAsync_Gathering_Array_Performance => ResourceManager.GetString("GatherAsync_Gathering_Array_Performance", resourceCulture);

        internal static string GatherAsync_Gathering_Host_List => ResourceManager.GetString("GatherAsync_Gathering_Host_List", resourceCulture);

        internal static string GatherAsync_Gathering_Version => ResourceManager.GetString("GatherAsync_Gathering_Version", resourceCulture);

        internal static string GatherAsync_Gathering_Volumes => ResourceManager.GetString("GatherAsync_Gathering_Volumes", resourceCulture);

        internal static string GatherAsync_Gathering_Volumes_Performance => ResourceManager.GetString("GatherAsync_Gathering_Volumes_Performance", resourceCulture);

        internal static string GatherNetworkInformationAsync_Step => ResourceManager.GetString("GatherNetworkInformationAsync_Step", resourceCulture);

        internal static string GetCpuInfo_Step => ResourceManager.GetString("GetCpuInfo_Step", resourceCulture);

        internal static string GetDistroName_Step => ResourceManager.GetString("GetDistroName_Step", resourceCulture);

        internal static string GetDomainName_Step => ResourceManager.GetString("GetDomainName_Step", resourceCulture);

        internal static string GetGPUFields_Step => ResourceManager.GetString("GetGPUFields_Step", resourceCulture);

        internal static string GetGPUPerformanceFields_Step => ResourceManager.GetString("GetGPUPerformanceFields_Step", resourceCulture);

        internal static string GetGPUProvider_step => ResourceManager.GetString("GetGPUProvider_step", resourceCulture);

        internal static string GetHostName_Step => ResourceManager.GetString("GetHostName_Step", resourceCulture);

        internal static string GetKernelInfo_Step => ResourceManager.GetString("GetKernelInfo_Step", resourceCulture);

        internal static string GetKernelPlatform_Step => ResourceManager.GetString("GetKernelPlatform_Step", resourceCulture);

        internal static string GetKernelVersion_Step => ResourceManager.GetString("GetKernelVersion_Step", resourceCulture);

        internal static string GetMemoryInfo_Step => ResourceManager.GetString("GetMemoryInfo_Step", resourceCulture);

        internal static string GetNetworkInterfaceIpAddress_Step => ResourceManager.GetString("GetNetworkInterfaceIpAddress_Step", resourceCulture);

        internal static string GetNetworkInterfaceSpeed_Step => ResourceManager.GetString("GetNetworkInterfaceSpeed_Step", resourceCulture);

        internal static string GetNvidiaGPUCudaCores_Step => ResourceManager.GetString("GetNvidiaGPUCudaCores_Step", resourceCulture);

        internal static string GetNvidiaGPUVoltage_Step => ResourceManager.GetString("GetNvidiaGPUVoltage_Step", resourceCulture);

        internal static string GetOSName_Step => ResourceManager.GetString("GetOSName_Step", resourceCulture);

        internal static string GetPaths_Step => ResourceManager.GetString("GetPaths_Step", resourceCulture);

        internal static string GetServerIPs_Step => ResourceManager.GetString("GetServerIPs_Step", resourceCulture);

        internal static string GetShellName_Step => ResourceManager.GetString("GetShellName_Step", resourceCulture);

        internal static string GetSystemInfo_Step => ResourceManager.GetString("GetSystemInfo_Step", resourceCulture);

        internal static string InitializationCallback_Connected => ResourceManager.GetString("InitializationCallback_Connected", resourceCulture);

        internal static string InvalidTarget_Error => ResourceManager.GetString("InvalidTarget_Error", resourceCulture);

        internal static string OperationCanceledException => ResourceManager.GetString("OperationCanceledException", resourceCulture);

        internal static string Unable_To_Connect => ResourceManager.GetString("Unable_To_Connect", resourceCulture);

        internal static string Unknown_Linux_Distro => ResourceManager.GetString("Unknown_Linux_Distro", resourceCulture);

        internal static string UnsuccessfulAttemptsException => ResourceManager.GetString("UnsuccessfulAttemptsException", resourceCulture);
    }
}
