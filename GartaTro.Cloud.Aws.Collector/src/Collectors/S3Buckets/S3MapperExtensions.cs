/*
 * Reduces S3 SDK responses to simple values on the collector's bucket model. The list response
 * yields SDK buckets, and each is converted into a model that holds only its name. Separate
 * per-bucket responses for location, encryption, versioning, website and lifecycle are each turned
 * into a string, enum or bool, which the Set methods then store on the model. Regions must be set
 * before GetForSelectedRegions runs, since a bucket without a Region never matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Amazon.Runtime;
using Amazon.S3.Model;
using GartaTro.Cloud.Aws.Collector.Model.S3Buckets;

namespace GartaTro.Cloud.Aws.Collector.Collectors.S3Buckets
{
    internal static class S3MapperExtensions
    {
        public static IEnumerable<Amazon.S3.Model.S3Bucket> GetBuckets(
            this ListBucketsResponse response)
        {
            return response.Buckets;
        }

        public static Model.S3Buckets.S3Bucket Convert(
            this Amazon.S3.Model.S3Bucket bucket)
        {
            return new Model.S3Buckets.S3Bucket
            {
                Name = bucket.BucketName
            };
        }

        public static void SetBucketLocation(
            this Model.S3Buckets.S3Bucket bucket,
            GetBucketLocationResponse response)
        {
            // From the documentation: "When the region is US East (N. Virginia), Amazon S3 returns
            // an empty string for region". Therefore, must set the default:
            bucket.Region = string.IsNullOrEmpty(response.Location)
                ? "us-east-1"
                : response.Location.Value;
        }

        /// <summary>
        /// The match is an exact string comparison with each selected region, so unset or
        /// differently written region names drop the bucket. The Where is lazy and searches
        /// selectedRegions again for every bucket.
        /// </summary>
        public static IEnumerable<Model.S3Buckets.S3Bucket> GetForSelectedRegions(
            this IEnumerable<Model.S3Buckets.S3Bucket> buckets,
            IEnumerable<string> selectedRegions)
        {
            return buckets.Where(b => selectedRegions.Contains(b.Region));
        }

        public static string GetBucketDefaultEncryptionAlgorithm(
            this GetBucketEncryptionResponse response)
        {
            // When there are no rules, SingleOrDefault yields null and the null-conditional
            // returns null without reading further. More than one rule makes SingleOrDefault
            // throw.
            return response
                    .ServerSideEncryptionConfiguration
                    .ServerSideEncryptionRules
                    .SingleOrDefault()?
                    .ServerSideEncryptionByDefault
                    .ServerSideEncryptionAlgorithm
                    .Value;
        }

        public static string GetBucketVersioningStatus(
            this GetBucketVersioningResponse response)
        {
            return response.VersioningConfig.Status.Value;
        }

        /// <summary>
        /// An index document takes precedence: a configuration with both an index suffix and a
        /// redirect target is reported as Enabled. A configuration with neither counts as Disabled.
        /// </summary>
        public static WebsiteType GetBucketWebsiteType(
            this GetBucketWebsiteResponse response)
        {
            if (!string.IsNullOrEmpty(response.WebsiteConfiguration.IndexDocumentSuffix))
            {
                return WebsiteType.Enabled;
            }

            if (response.WebsiteConfiguration.RedirectAllRequestsTo != null)
            {
                return WebsiteType.Redirect;
            }

            return WebsiteType.Disabled;
        }

        public static bool IsBucketLifecycleEnabled(
            this GetLifecycleConfigurationResponse response)
        {
            // True as soon as at least one rule exists. A rule's own status is not checked, so a
            // configuration holding only disabled rules still counts as enabled.
            return response.Configuration.Rules.Count > 0;
        }

        public static void SetDefaultEncryptionAlgorithm(
            this Model.S3Buckets.S3Bucket bucket,
            string defaultAlgorithm)
        {
            bucket.DefaultEncryptionAlgorithm = defaultAlgorithm;
        }
        
        public static void SetVersioningStatus(
            this Model.S3Buckets.S3Bucket bucket,
            string versioningStatus)
        {
            bucket.VersioningStatus = versioningStatus;
        }

        public static void SetWebsiteType(
            this Model.S3Buckets.S3Bucket bucket,
            WebsiteType websiteType)
        {
            bucket.WebsiteType = websiteType;
        }

        public static void SetIsLifecycleEnabled(
            this Model.S3Buckets.S3Bucket bucket,
            bool isLifecycleEnabled)
        {
            bucket.IsLifecycleEnabled = isLifecycleEnabled;
        }
    }
}
