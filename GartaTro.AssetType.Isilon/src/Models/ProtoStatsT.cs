/*
 * Holds running counters for one protocol or one node. Because it is a struct, every dictionary
 * read in IsilonPerf yields a copy that must be stored back. The named constructor sets the
 * operation counters to -1, meaning never reported, while the parameterless form used for nodes
 * leaves all of them at zero.
 */
namespace GartaTro.AssetType.Isilon.Models
{
    public struct ProtoStatsT
    {
        public long NodeId;
        public long Latency;
        public long ConnectedClients;
        public long ActiveClients;
        public string ProtoName;
        public string ProtoClass;
        public long OperationsTotal;
        public long OperationsDelete;
        public long OperationsNamespaceRead;
        public long OperationsWrite;
        public long OperationsCreate;
        public long OperationsOther;
        public long OperationsStateChange;
        public long OperationsSessionState;
        public long OldestCacheAge;
        public long NewestCacheAge;

        public ProtoStatsT(string name)
        {
            ProtoName = name;
            NodeId = 0;
            Latency = 0;
            OperationsTotal = -1;
            OperationsDelete = -1;
            OperationsNamespaceRead = -1;
            OperationsWrite = -1;
            OperationsCreate = -1;
            OperationsOther = -1;
            OperationsStateChange = -1;
            OperationsSessionState = -1;
            ConnectedClients = 0;
            ActiveClients = 0;
            OldestCacheAge = 0;
            NewestCacheAge = 0;
            ProtoClass = "";
            // The class comes from the name prefix, so nfs3 gives nfs, and any other name keeps
            // the empty class.
            if(name.StartsWith("nfs"))
                ProtoClass = "nfs";
            else if(name.StartsWith("smb"))
                ProtoClass = "smb";
        }
    }
}
