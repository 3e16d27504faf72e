/*
 * Written for this build from its callers (039 support bundle, SaveToZip consumer type): the config
 * type that selects the SaveToZip consumer; where and under which name the zip is written is given
 * per commit in SaveToZipCommitOptions.
 */
namespace GartaTro.Consumer.SaveToZip.Config
{
    public class SaveToZipConfig
    {
    }
}
