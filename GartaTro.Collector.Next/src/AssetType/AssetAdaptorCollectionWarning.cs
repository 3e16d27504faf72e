/*
 * Describes one collection warning: code, title, message, severity, knowledge-base endpoint, an
 * occurrence count and optional per-entity details. The single-entity constructors start Count at
 * 1 and hold at most one Detail. The other constructor takes an already aggregated details list
 * and count as given.
 */
using System.Collections.Generic;
using System.Linq;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json;

namespace GartaTro.Collector.Next.AssetType
{
    public class AssetAdaptorCollectionWarning
    {
        public int Code { get; }
        public string Title { get; }
        public string Message { get; }
        /// <summary>
        /// Newtonsoft.Json leaves Severity out, so serialized warnings carry no severity.
        /// </summary>
        [JsonIgnore]
        public AssetAdaptorCollectionWarningSeverity Severity { get; }
        public string KbArticleEndpoint { get; }

        public long Count { get; set; } = 0;

        public List<Detail> Details { get; set; }

        public AssetAdaptorCollectionWarning(
            int code, 
            string title,
            string description,
            AssetAdaptorCollectionWarningSeverity severity,
            string affectedEntity,
            string kbArticle)
        {
            Enforce.NotNullOrEmpty(title, nameof(title));
            Enforce.NotNullOrEmpty(description, nameof(description));

            Code = code;
            Severity = severity;
            Title = title;
            Message = description;
            KbArticleEndpoint = kbArticle;
            
            // Count starts at 0 from its initializer, so a single-entity warning ends with a Count
            // of 1.
            Count++;

            // A null or empty entity leaves Details null, not an empty list.
            if (!string.IsNullOrEmpty(affectedEntity))
                Details = new List<Detail> {new Detail(affectedEntity)};
        }

        public AssetAdaptorCollectionWarning(
            int code, 
            string title,
            string description,
            AssetAdaptorCollectionWarningSeverity severity,            
            IEnumerable<Detail> details,
            string kbArticle,
            long count)
        {
            Enforce.NotNullOrEmpty(title, nameof(title));
            Enforce.NotNullOrEmpty(description, nameof(description));

            Code = code;
            Severity = severity;
            Title = title;
            Message = description;
            KbArticleEndpoint = kbArticle;            
            // ToList copies the sequence, so later changes to the caller's collection do not reach
            // this warning.
            Details = details.ToList();
            Count = count;

        }
        /// <summary>
        /// Chains with an empty entity and a null KB endpoint, so Details stays null and Count is
        /// 1.
        /// </summary>
        public AssetAdaptorCollectionWarning(
            int code, 
            string title, 
            string message, 
            AssetAdaptorCollectionWarningSeverity severity) : 
            this(code, title, message, severity, string.Empty, null)
        {
        }
    }
}
