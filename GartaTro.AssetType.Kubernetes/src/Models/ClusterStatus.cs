/*
 * Status values for a cluster, one bit each from Connecting through Success, with Description text
 * for display. Warning combines the no-nodes and unreachable-objects bits.
 */
using System.ComponentModel;

namespace GartaTro.AssetType.Kubernetes.Models
{
    public enum ClusterStatus
    {
        None = 0,

        [Description("Connecting")]
        Connecting = 1 << 0,

        [Description("Collecting")]
        Collecting = 1 << 1,

        [Description("Unreachable Cluster")]
        Unreachable = 1 << 2,

        [Description("Invalid Credentials")]
        InvalidCredentials = 1 << 3,

        [Description("No Users In Context And Users")]
        NoUsersInContextAndUsers = 1 << 4,

        [Description("No User With Valid Auth Method")]
        NoUserWithValidAuthMethod = 1 << 5,

        [Description("User Auth File Not Accessible")]
        UserAuthFileNotAccessible = 1 << 6,

        [Description("Error")]
        GenericError = 1 << 7,

        [Description("No Nodes Reported")]
        NoNodesReported = 1 << 8,

        [Description("Unreachable Objects")]
        UnreachableObjects = 1 << 9,

        [Description("Complete")]
        Success = 1 << 10,

        Warning = None | NoNodesReported | UnreachableObjects,

        /// <summary>
        /// Invalid is every bit except Connecting, Collecting, the two warning bits and Success,
        /// which leaves bits 2 to 7 and all bits above 10. For example, Unreachable (4) &amp;
        /// Invalid is nonzero, while Collecting | NoNodesReported (258) &amp; Invalid is 0.
        /// </summary>
        Invalid = ~(Connecting | Collecting | Warning | Success)
    }
}
