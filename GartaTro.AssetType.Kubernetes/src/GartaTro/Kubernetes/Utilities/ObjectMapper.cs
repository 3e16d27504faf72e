using AutoMapper;
using GartaTro.Kubernetes.Profiles;

namespace GartaTro.Kubernetes.Utilities
{
    /// <summary>
    /// The one mapper the Excel report uses, built once from MappingProfile.
    /// </summary>
    public static class ObjectMapper
    {
        public static IMapper Mapper { get; } = new MapperConfiguration(cfg => cfg.AddProfile<MappingProfile>()).CreateMapper();
    }
}
