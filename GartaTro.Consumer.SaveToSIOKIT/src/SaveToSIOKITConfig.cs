/*
 * Written for this build from its callers (039 packaging, Kubernetes and SQL Server steps): the
 * config type that selects the SaveToSIOKIT consumer. Where and under which name the package is
 * written is given per commit in SaveToSIOKITCommitOptions.
 */
namespace GartaTro.Consumer.SaveToSIOKIT
{
    public class SaveToSIOKITConfig
    {
    }
}
