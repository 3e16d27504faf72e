/*
 * Describes one RDS snapshot with its source instance, engine, size, region, creation time,
 * status, type and storage type. The creation time is held as a string.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.Rds
{
    public class DatabaseSnapshot
    {
        public string RdsInstanceId
        {
            get; set;
        }

        public string Engine
        {
            get; set;
        }

        public int AllocatedStorage
        {
            get; set;
        }

        public string Region
        {
            get; set;
        }

        public string SnapshotId
        {
            get; set;
        }

        public string SnapshotCreateTime
        {
            get; set;
        }

        public string Status
        {
            get; set;
        }

        public string Type
        {
            get; set;
        }

        public string StorageType
        {
            get; set;
        }

        /// <summary>
        /// This is a nullable bool, so a snapshot can be recorded as encrypted, as not encrypted,
        /// or with its encryption left unknown as null.
        /// </summary>
        public bool? Encrypted
        {
            get; set;
        }
    }
}
