/*
 * Lazily builds one AutoMapper mapper from the MappingProfile that registers the discovery-device
 * converters, and exposes it through Mapper, built once on first access.
 */
using AutoMapper;
using GartaTro.RapidDiscovery.Orchestrator.Profiles;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.Utilities
{
    public static class ObjectMapper
    {
        private static readonly Lazy<IMapper> Lazy = new Lazy<IMapper>(() =>
        {
            var config = new MapperConfiguration(cfg =>
            {
                // Properties with a public or internal getter are mapped; others are skipped.
                cfg.ShouldMapProperty = p => p.GetMethod.IsPublic || p.GetMethod.IsAssembly; // Map private & internal properties (GetMethod.IsAssembly specifically highlights internal properties)
                cfg.AddProfile<MappingProfile>();
            });

            return config.CreateMapper();
        });

        public static IMapper Mapper => Lazy.Value;
    }
}
