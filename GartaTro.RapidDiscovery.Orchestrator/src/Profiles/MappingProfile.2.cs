/*
 * Registers the AutoMapper maps: Active Directory and network-sweep records become
 * RapidDiscoveryDevice through the custom converters, while memory and CPU details map by member
 * matching.
 */
using AutoMapper;
using GartaTro.AssetType.DiscoveryActiveDirectory;
using GartaTro.AssetType.DiscoveryNetworkSweep.Models;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.RapidDiscovery.Orchestrator.Common;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.RapidDiscovery.Orchestrator.Profiles
{
    [ExcludeFromCodeCoverage]
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            CreateMap<ComputerRecord, RapidDiscoveryDevice>()
              .ConvertUsing<ActiveDirectoryConverter>();
            CreateMap<DiscoverData, RapidDiscoveryDevice>()
              .ConvertUsing<NetworkSweepConverter>();

            // ReverseMap also registers the SSH-to-discovery direction for memory and CPU details.
            CreateMap<RapidDiscoveryMemoryInformation, SshMemoryInfo>()
             .ReverseMap();
            CreateMap<RapidDiscoveryCpuInformation, SshCpuInfo>()
              .ReverseMap();
        }
    }
}
