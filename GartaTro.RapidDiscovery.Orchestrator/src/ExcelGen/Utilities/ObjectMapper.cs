/*
 * Lazily builds a single AutoMapper mapper from the ExcelGen MappingProfile and exposes it through
 * Mapper. Lazy's default thread-safe mode runs the build only once, on first access.
 */
using AutoMapper;
using GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Profiles;
using System;
using System.Net.NetworkInformation;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Utilities
{
    public static class ObjectMapper
    {
        private static readonly Lazy<IMapper> Lazy = new Lazy<IMapper>(() =>
        {
            var config = new MapperConfiguration(cfg =>
            {
                // Only properties with a public or internal getter are mapped.
                cfg.ShouldMapProperty = p => p.GetMethod.IsPublic || p.GetMethod.IsAssembly; // Map private & internal properties (GetMethod.IsAssembly specifically highlights internal properties)
                cfg.AddProfile<MappingProfile>();
            });

            return config.CreateMapper();
        });

        public static IMapper Mapper => Lazy.Value;
    }
}
