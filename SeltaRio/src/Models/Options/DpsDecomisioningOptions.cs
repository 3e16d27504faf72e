/*
 * Content given to the retirement notice of a data protection collector: the knowledge base
 * article its link button opens (the support site when none is given).
 */
namespace SeltaRio.Models.Options
{
    public class DpsDecomisioningOptions
    {
        public string KBArticleLink { get; set; }
    }
}
