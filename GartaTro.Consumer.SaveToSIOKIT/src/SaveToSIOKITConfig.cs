/*
 * The config type that selects the SaveToSIOKIT consumer (SeltaRio's packaging, Kubernetes and SQL
 * Server steps use it). Where and under which name the package is written is given per commit in
 * SaveToSIOKITCommitOptions.
 */
namespace GartaTro.Consumer.SaveToSIOKIT
{
    public class SaveToSIOKITConfig
    {
    }
}
