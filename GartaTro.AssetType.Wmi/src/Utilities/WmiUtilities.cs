using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Management;
using Resources = GartaTro.AssetType.Wmi.Resources;

namespace GartaTro.AssetType.Wmi.Utilities
{
    /// <summary>
    ///     Collection of utility functions for working with management objects.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class WmiUtilities
    {
        /// <summary>
        ///     Gets the VirtualMachineManagementService.
        /// </summary>
        /// <param name="scope">The scope.</param>
        /// <returns>Management object for the VirtualMachineManagementService.</returns>
        public static ManagementObject GetVirtualMachineManagementService(ManagementScope scope)
        {
            // Returns the first instance of the management service class within the given scope,
            // and throws when there is none.
            using (var system = new ManagementClass("Msvm_VirtualSystemManagementService")
                {Scope = scope})
            using (ManagementObjectCollection instances = system.GetInstances())
            {
                return GetFirstObjectFromCollection(instances);
            }
        }


        /// <summary>
        ///     Safely gets the first ManagementObject from a collection. Prevents exception that could have been caused by an
        ///     empty collection.
        /// </summary>
        /// <param name="collection">The management objects to get the first object of.</param>
        /// <returns>The first object of the collection.</returns>
        /// <exception cref="ArgumentException">
        ///     Safety: If a collection with zero count is given instead of returning null throw this
        ///     exception.
        /// </exception>
        public static ManagementObject GetFirstObjectFromCollection(ManagementObjectCollection collection)
        {
            // Count on a ManagementObjectCollection enumerates the results; this is why the check
            // stays ahead of the loop.
            if (collection.Count == 0)
            {
                throw new ArgumentException(Resources.Language.WmiUtilities_GetFirstObjectFromCollection_Arg_Ex, nameof(collection));
            }

            foreach (ManagementBaseObject mObj in collection)
            {
                // Returns on the first item, so any further objects are ignored.
                return (ManagementObject) mObj;
            }

            return null;
        }

        /// <summary>
        ///     Gets the ComputerSystemFriendlyName, if found.
        /// </summary>
        /// <param name="name">The friendly name of the ComputerSystem.</param>
        /// <param name="scope">The scope required for the query.</param>
        /// <returns>The ComputerSystemFriendlyName, if found.</returns>
        public static ManagementObject GetVirtualMachine(string name, ManagementScope scope)
        {
            return GetVmObject(name, "Msvm_ComputerSystem", scope);
        }

        /// <summary>
        ///     Gets the virtual machine object given the name and class name.
        /// </summary>
        /// <param name="name">The name of the machine.</param>
        /// <param name="className">The unique class name that identifies the machine.</param>
        /// <param name="scope">The scope required for the query.</param>
        /// <returns>The virtual machine object given the friendly name and class name.</returns>
        /// <exception cref="ManagementException">Thrown if not object could be found with name.</exception>
        private static ManagementObject GetVmObject(string name, string className, ManagementScope scope)
        {
            SelectQuery query = new SelectQuery(string.Format(CultureInfo.InvariantCulture,
                "SELECT * FROM {0} WHERE ElementName=\"{1}\"", className, EscapeWqlString(name)));
            using (ManagementObjectSearcher search = new ManagementObjectSearcher(scope, query))
            using (ManagementObjectCollection objects = search.Get())
            {
                if (objects.Count == 0)
                {
                    throw new ManagementException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            "No {0} could be found with name \"{1}\"", className, name));
                }

                return GetFirstObjectFromCollection(objects);
            }
        }

        /// <summary>
        ///     Gets the VirtualMachineSettings from a virtual machine instance
        /// </summary>
        /// <param name="virtualMachine">The virtual machine to get the settings of.</param>
        /// <returns>The virtual machine's settings.</returns>
        public static ManagementObject GetVirtualMachineSettings(ManagementObject virtualMachine)
        {
            // Follows the Msvm_SettingsDefineState association to reach the settings data; this
            // throws when the VM has no related settings.
            using (ManagementObjectCollection relatedcollection = virtualMachine.GetRelated(
                "Msvm_VirtualSystemSettingData", // Class
                "Msvm_SettingsDefineState", // Relationship
                null, // Relationship Qualifier
                null, // Related Qualifier
                null, // Related Role
                null, // This Role
                false, // Class definitions only, if false gets instances.
                null)) // Options    
            {
                return GetFirstObjectFromCollection(relatedcollection);
            }
        }

        /// <summary>
        /// Gets a management object that match a wmi query.
        /// </summary>
        /// <param name="scope">The scope to use, ie, root\cimv2.</param>
        /// <param name="queryWql">The wql query</param>
        /// <returns>A management object</returns>
        public static ManagementObject GetFirst(ManagementScope scope,string queryWql)
        {
            SelectQuery query = new SelectQuery(queryWql );
            using (ManagementObjectSearcher search = new ManagementObjectSearcher(scope, query))
            using (ManagementObjectCollection objects = search.Get())
            {
                if (objects.Count == 0)
                {
                    throw new ManagementException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            "No object could be found with query \"{0}\"", queryWql));
                }

                return GetFirstObjectFromCollection(objects);
            }
        }

        /// <summary>
        /// Gets the Image Management Service
        /// </summary>
        internal static ManagementObject GetImageManagementService(ManagementScope scope)
        {
            using (var managementClass = new ManagementClass("Msvm_ImageManagementService")
                {Scope = scope})
            using (ManagementObjectCollection instances = managementClass.GetInstances())
            {
                return GetFirstObjectFromCollection(instances);
            }
        }

        /// <summary>
        ///     Escapes a value for use inside a quoted WQL string literal.
        /// </summary>
        /// <param name="value">The value to escape.</param>
        /// <returns>The escaped value, or null when the value is null.</returns>
        internal static string EscapeWqlString(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"");
        }
    }
}
