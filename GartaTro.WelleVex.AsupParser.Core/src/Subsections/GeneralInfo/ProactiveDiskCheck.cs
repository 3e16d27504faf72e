/*
 * Adds nothing to Subsection, so its data sits in the inherited Body and Message.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralInfo
{
    public class ProactiveDiskCheck : Subsection
    {
    }
}
