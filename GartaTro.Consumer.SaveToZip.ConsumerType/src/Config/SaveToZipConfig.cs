/*
 * The config type that selects the SaveToZip consumer (the SaveToZip consumer type and SeltaRio's
 * support bundle use it); where and under which name the zip is written is given per commit in
 * SaveToZipCommitOptions.
 */
namespace GartaTro.Consumer.SaveToZip.Config
{
    public class SaveToZipConfig
    {
    }
}
