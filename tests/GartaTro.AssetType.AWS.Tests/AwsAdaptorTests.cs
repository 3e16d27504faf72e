using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Amazon;
using Amazon.EC2;
using Amazon.EC2.Model;
using Amazon.S3;
using Amazon.S3.Model;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.AssetType.AWS.Config;
using GartaTro.AssetType.AWS.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Session;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.AWS.Tests
{
    /// <summary>
    /// Seeds the AWS stand-in through the AWS API, then collects once the way the program does:
    /// the session finds the "AWS" asset type by its assembly, connects with an access key pair and
    /// gathers into the SaveToFilesystem consumer, which hands its manifest on to SaveToExcel.
    /// </summary>
    public sealed class AwsCollectionFixture : IAsyncLifetime
    {
        public const string AccessKey = "AKIAINVENTORY";
        public const string SecretKey = "inventory-secret";

        public MotoServer Moto { get; } = new MotoServer();

        public string OutputFolder { get; } = Path.Combine(Path.GetTempPath(), "aws-collection-" + Guid.NewGuid().ToString("N"));

        public string InstanceId { get; private set; }

        public string OrphanedVolumeId { get; private set; }

        public async Task InitializeAsync()
        {
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", Moto.Endpoint);
            await SeedAsync();

            var session = new CollectorSession(new MetaConfiguration());
            var config = JObject.FromObject(new AWSConfig { AccessKey = AccessKey, AccessKeySecret = SecretKey });
            var adaptor = await session.MakeAssetConnection("AWS", config, new Progress<double>(), CancellationToken.None);
            var files = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = OutputFolder }), CancellationToken.None);
            var excel = await session.MakeManifestConsumer("SaveToExcel", JObject.FromObject(new { Path = OutputFolder, Filename = "aws.xlsx" }), CancellationToken.None);

            await adaptor.GatherAsync(files, new Progress<IProgressDetails>(), CancellationToken.None);
            await excel.Add(files.Manifest, CancellationToken.None);
            await files.CommitAsync(new Progress<IProgressDetails>(), CancellationToken.None, default);
            await excel.CommitAsync(new Progress<IProgressDetails>(), CancellationToken.None, default);
        }

        private async Task SeedAsync()
        {
            using var ec2 = new AmazonEC2Client(AccessKey, SecretKey, RegionEndpoint.USEast1);
            var run = await ec2.RunInstancesAsync(new RunInstancesRequest
            {
                ImageId = "ami-12345678",
                InstanceType = InstanceType.T3Small,
                MinCount = 1,
                MaxCount = 1,
                TagSpecifications = new() { new TagSpecification { ResourceType = ResourceType.Instance, Tags = new() { new Amazon.EC2.Model.Tag("Name", "web1") } } }
            });
            InstanceId = run.Reservation.Instances[0].InstanceId;
            OrphanedVolumeId = (await ec2.CreateVolumeAsync(new CreateVolumeRequest { AvailabilityZone = "us-east-1a", Size = 8 })).Volume.VolumeId;
            await ec2.CreateSnapshotAsync(new CreateSnapshotRequest { VolumeId = OrphanedVolumeId, Description = "nightly" });

            using var s3 = new AmazonS3Client(AccessKey, SecretKey, RegionEndpoint.USEast1);
            await s3.PutBucketAsync("inventory-bucket");
            await s3.PutBucketVersioningAsync(new PutBucketVersioningRequest
            {
                BucketName = "inventory-bucket",
                VersioningConfig = new S3BucketVersioningConfig { Status = VersionStatus.Enabled }
            });
            // S3 publishes each bucket's size once a day to CloudWatch.
            await Moto.QueryAsync("monitoring", "2010-08-01", "PutMetricData", ("Namespace", "AWS/S3"),
                ("MetricData.member.1.MetricName", "BucketSizeBytes"), ("MetricData.member.1.Value", "3145728"),
                ("MetricData.member.1.Dimensions.member.1.Name", "BucketName"), ("MetricData.member.1.Dimensions.member.1.Value", "inventory-bucket"),
                ("MetricData.member.1.Dimensions.member.2.Name", "StorageType"), ("MetricData.member.1.Dimensions.member.2.Value", "StandardStorage"));

            await Moto.SendAsync("glacier", HttpMethod.Put, "/-/vaults/archive-vault", null, glacierVersion: "2012-06-01");
            await Moto.SendAsync("elasticfilesystem", HttpMethod.Post, "/2015-02-01/file-systems",
                new StringContent("{\"CreationToken\":\"fs1\",\"Tags\":[{\"Key\":\"Name\",\"Value\":\"shared-fs\"}]}", Encoding.UTF8, "application/json"));
            await Moto.QueryAsync("rds", "2014-10-31", "CreateDBInstance", ("DBInstanceIdentifier", "orders-db"), ("DBInstanceClass", "db.t3.micro"),
                ("Engine", "postgres"), ("AllocatedStorage", "20"), ("MasterUsername", "admin1"), ("MasterUserPassword", "password1"));
            await Moto.JsonAsync("ecs", "AmazonEC2ContainerServiceV20141113.CreateCluster", "{\"clusterName\":\"web-cluster\"}");
            await Moto.JsonAsync("ecs", "AmazonEC2ContainerServiceV20141113.RegisterTaskDefinition",
                "{\"family\":\"web\",\"containerDefinitions\":[{\"name\":\"nginx\",\"image\":\"nginx\",\"cpu\":256,\"memory\":512,\"essential\":true,\"portMappings\":[{\"containerPort\":80,\"hostPort\":8080}]}]}");
            await Moto.QueryAsync("autoscaling", "2011-01-01", "CreateLaunchConfiguration", ("LaunchConfigurationName", "web-lc"), ("ImageId", "ami-12345678"), ("InstanceType", "t3.small"));
            await Moto.QueryAsync("autoscaling", "2011-01-01", "CreateAutoScalingGroup", ("AutoScalingGroupName", "web-asg"), ("LaunchConfigurationName", "web-lc"),
                ("MinSize", "0"), ("MaxSize", "2"), ("DesiredCapacity", "0"), ("AvailabilityZones.member.1", "us-east-1a"));
            await Moto.QueryAsync("elasticloadbalancing", "2012-06-01", "CreateLoadBalancer", ("LoadBalancerName", "web-lb"),
                ("Listeners.member.1.Protocol", "http"), ("Listeners.member.1.LoadBalancerPort", "80"), ("Listeners.member.1.InstancePort", "80"), ("AvailabilityZones.member.1", "us-east-1a"));
            await Moto.QueryAsync("elasticloadbalancing", "2012-06-01", "RegisterInstancesWithLoadBalancer", ("LoadBalancerName", "web-lb"), ("Instances.member.1.InstanceId", InstanceId));
        }

        public Task DisposeAsync()
        {
            Moto.Dispose();
            if (Directory.Exists(OutputFolder)) Directory.Delete(OutputFolder, true);
            return Task.CompletedTask;
        }
    }

    public class AwsAdaptorTests : IClassFixture<AwsCollectionFixture>
    {
        private readonly AwsCollectionFixture _collection;

        public AwsAdaptorTests(AwsCollectionFixture collection)
        {
            _collection = collection;
        }

        [Fact]
        public void Collect_WritesInventoryOfEveryResourceGroup()
        {
            var inventory = JObject.Parse(File.ReadAllText(Directory.GetFiles(_collection.OutputFolder, "inventory.json", SearchOption.AllDirectories).Single()));
            var resources = inventory["Resources"];
            // The stand-in keeps EC2 state in us-east-1 only for the real EC2 client (see README), so
            // EC2 items are looked up in that region.
            JToken InUsEast1(JToken items) => items.Single(i => (string)i["Region"] == "us-east-1");

            var instance = InUsEast1(resources["Ec2"]["Instances"]);
            Assert.Equal(_collection.InstanceId, (string)instance["InstanceId"]);
            Assert.Equal("web1", (string)instance["Name"]);
            Assert.Equal("t3.small", (string)instance["InstanceType"]["Name"]);
            Assert.True((bool)Assert.Single(instance["Volumes"])["IsBoot"]);
            var orphaned = InUsEast1(resources["Ec2"]["OrphanedEbsVolumes"]);
            Assert.Equal(_collection.OrphanedVolumeId, (string)orphaned["VolumeId"]);
            Assert.Equal("nightly", (string)Assert.Single(orphaned["Snapshots"])["Description"]);
            Assert.Equal("web-asg", (string)Assert.Single(resources["Ec2"]["AutoScalingGroups"])["Name"]);
            Assert.Equal(_collection.InstanceId, (string)Assert.Single(Assert.Single(resources["Ec2"]["LoadBalancersV1"])["InstanceIds"]));

            var bucket = Assert.Single(resources["S3Buckets"]["Buckets"]);
            Assert.Equal(("inventory-bucket", "us-east-1", "Enabled"), ((string)bucket["Name"], (string)bucket["Region"], (string)bucket["VersioningStatus"]));
            Assert.Equal(3145728L, (long)bucket["SizeInBytesByStorageType"]["StandardStorage"]);
            Assert.Equal("archive-vault", (string)Assert.Single(resources["S3Glacier"]["Vaults"])["Name"]);
            Assert.Equal("shared-fs", (string)Assert.Single(resources["Efs"]["FileSystems"])["Name"]);
            Assert.Equal("orders-db", (string)Assert.Single(resources["Rds"]["StandaloneInstances"])["InstanceIdentifier"]);
            Assert.Contains(resources["Rds"]["Snapshots"], s => (string)s["RdsInstanceId"] == "orders-db");
            Assert.Equal("web-cluster", (string)Assert.Single(resources["Ecs"]["Clusters"])["ClusterName"]);
            var container = Assert.Single(Assert.Single(resources["Ecs"]["TaskDefinitions"])["ContainerDefinitions"]);
            Assert.Equal(("nginx", 8080), ((string)container["ContainerName"], (int)container["HostPort"]));
            Assert.Empty(resources["Eks"]["Clusters"]);

            foreach (var group in new[] { "Ec2", "S3Buckets", "S3Glacier", "Efs", "Rds", "Eks", "Ecs" })
                Assert.Equal("Success", (string)inventory["Status"][group]["us-east-1"]);
        }

        [Fact]
        public void ExcelReport_HasDetailsAndResourceSheets()
        {
            using var document = SpreadsheetDocument.Open(Path.Combine(_collection.OutputFolder, "aws.xlsx"), false);
            var workbook = document.WorkbookPart;
            var sheets = workbook.Workbook.Sheets.Elements<Sheet>().ToList();
            string[] Rows(string sheet) => ((WorksheetPart)workbook.GetPartById(sheets.Single(s => s.Name == sheet).Id)).Worksheet
                .Descendants<Row>().Select(r => string.Join("|", r.Elements<Cell>().Select(c => c.CellValue?.Text))).ToArray();

            Assert.Equal("Details", sheets[0].Name);
            Assert.Contains(Rows("Collection Status"), r => r.StartsWith("us-east-1|Success|Success|Success|Success|Success", StringComparison.Ordinal));
            Assert.Contains(Rows("EC2 Instances"), r => r.StartsWith("web1|" + _collection.InstanceId + "|", StringComparison.Ordinal));
            Assert.Contains(Rows("S3 Buckets"), r => r.StartsWith("inventory-bucket|us-east-1|0|3|3|", StringComparison.Ordinal));
            Assert.Contains(Rows("RDS Instances"), r => r.StartsWith("orders-db|", StringComparison.Ordinal));
            Assert.Contains(Rows("ECS Clusters"), r => r.StartsWith("web-cluster|", StringComparison.Ordinal));
        }

        [Fact]
        public async Task Collect_AccountWithOnlyOneBucket_Completes()
        {
            using var moto = new MotoServer();
            var folder = Path.Combine(Path.GetTempPath(), "aws-one-bucket-" + Guid.NewGuid().ToString("N"));
            var previousEndpoint = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL");
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", moto.Endpoint);
            try
            {
                using (var s3 = new AmazonS3Client(AwsCollectionFixture.AccessKey, AwsCollectionFixture.SecretKey, RegionEndpoint.USEast1))
                    await s3.PutBucketAsync("only-bucket");
                var session = new CollectorSession(new MetaConfiguration());
                var adaptor = await session.MakeAssetConnection("AWS", JObject.FromObject(new AWSConfig { AccessKey = AwsCollectionFixture.AccessKey, AccessKeySecret = AwsCollectionFixture.SecretKey }), new Progress<double>(), CancellationToken.None);
                var files = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = folder }), CancellationToken.None);
                await adaptor.GatherAsync(files, new Progress<IProgressDetails>(), CancellationToken.None);
                await files.CommitAsync(new Progress<IProgressDetails>(), CancellationToken.None, default);

                var inventory = JObject.Parse(File.ReadAllText(Directory.GetFiles(folder, "inventory.json", SearchOption.AllDirectories).Single()));
                Assert.Equal("only-bucket", (string)Assert.Single(inventory["Resources"]["S3Buckets"]["Buckets"])["Name"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", previousEndpoint);
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task Collect_ListingsLongerThanOnePage_CollectsEveryItem()
        {
            // The stand-in answers 10 file systems and 100 database instances a page, as the service does.
            using var moto = new MotoServer();
            var folder = Path.Combine(Path.GetTempPath(), "aws-paged-" + Guid.NewGuid().ToString("N"));
            var previousEndpoint = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL");
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", moto.Endpoint);
            try
            {
                for (var i = 0; i < 11; i++)
                    await moto.SendAsync("elasticfilesystem", HttpMethod.Post, "/2015-02-01/file-systems", new StringContent($"{{\"CreationToken\":\"fs{i}\"}}", Encoding.UTF8, "application/json"));
                for (var i = 0; i < 101; i++)
                    await moto.QueryAsync("rds", "2014-10-31", "CreateDBInstance", ("DBInstanceIdentifier", $"db{i}"), ("DBInstanceClass", "db.t3.micro"),
                        ("Engine", "postgres"), ("AllocatedStorage", "20"), ("MasterUsername", "admin1"), ("MasterUserPassword", "password1"));
                var session = new CollectorSession(new MetaConfiguration());
                var adaptor = await session.MakeAssetConnection("AWS", JObject.FromObject(new AWSConfig { AccessKey = AwsCollectionFixture.AccessKey, AccessKeySecret = AwsCollectionFixture.SecretKey }), new Progress<double>(), CancellationToken.None);
                var files = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = folder }), CancellationToken.None);
                await adaptor.GatherAsync(files, new Progress<IProgressDetails>(), CancellationToken.None);
                await files.CommitAsync(new Progress<IProgressDetails>(), CancellationToken.None, default);

                var resources = JObject.Parse(File.ReadAllText(Directory.GetFiles(folder, "inventory.json", SearchOption.AllDirectories).Single()))["Resources"];
                Assert.Equal(11, resources["Efs"]["FileSystems"].Count());
                Assert.Equal(101, resources["Rds"]["StandaloneInstances"].Count());
            }
            finally
            {
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", previousEndpoint);
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task Connect_ValidatesAccessKeys()
        {
            // A stand-in that checks keys once the IAM user and its key exist (three unchecked calls).
            using var moto = new MotoServer(unauthenticatedActions: 3);
            await moto.QueryAsync("iam", "2010-05-08", "CreateUser", ("UserName", "collector"));
            var key = XDocument.Parse(await moto.QueryAsync("iam", "2010-05-08", "CreateAccessKey", ("UserName", "collector"))).Descendants();
            await moto.QueryAsync("iam", "2010-05-08", "PutUserPolicy", ("UserName", "collector"), ("PolicyName", "read"),
                ("PolicyDocument", "{\"Version\":\"2012-10-17\",\"Statement\":[{\"Effect\":\"Allow\",\"Action\":\"*\",\"Resource\":\"*\"}]}"));
            var accessKey = key.Single(e => e.Name.LocalName == "AccessKeyId").Value;
            var secretKey = key.Single(e => e.Name.LocalName == "SecretAccessKey").Value;

            var previousEndpoint = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL");
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", moto.Endpoint);
            try
            {
                var session = new CollectorSession(new MetaConfiguration());
                Task<IAssetAdaptor> Connect(string secret) => session.MakeAssetConnection("AWS",
                    JObject.FromObject(new AWSConfig { AccessKey = accessKey, AccessKeySecret = secret }), new Progress<double>(), CancellationToken.None);

                var adaptor = await Connect(secretKey);
                Assert.Equal(accessKey, (string)adaptor.Information["User"]);

                var error = await Assert.ThrowsAsync<AWSConnectorException>(() => Connect("wrong-secret"));
                Assert.Equal("Authentication Failed", error.Title);
            }
            finally
            {
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", previousEndpoint);
            }
        }
    }
}
