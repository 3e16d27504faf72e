/*
 * Registers the discovery services as transient, so each resolution builds new instances. The
 * discovery method chains onto the target-model registrations. Both ServerModel classes are
 * registered: the general one behind IServerModel, which delegates through the factory, and the
 * SSH one as its concrete type.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using GartaTro.GenAI.Controllers;
using GartaTro.GenAI.Controllers.Impl;
using GartaTro.GenAI.Helpers;
using GartaTro.GenAI.Helpers.Impl;
using GartaTro.GenAI.Models;
using GartaTro.GenAI.Models.Impl;
using GartaTro.GenAI.Models.Impl.Ssh;
using GartaTro.GenAI.SavedSettings;
using GartaTro.GenAI.SavedSettings.Impl;

namespace GartaTro.GenAI.Infrastructure.ExtensionMethods
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddGenAITargetModelFactoryDependencies(this IServiceCollection serviceCollection)
        {
            serviceCollection.TryAddTransient<ITargetModelFactory, TargetModelFactory>();
            serviceCollection.TryAddTransient<IServerModel, Models.Impl.ServerModel>();
            // Registered by class because TargetModelFactory resolves Ssh.ServerModel directly,
            // not through IServerModel.
            serviceCollection.TryAddTransient<Models.Impl.Ssh.ServerModel>();

            return serviceCollection;
        }

        public static IServiceCollection AddGenAIServerDiscoveryDependencies(this IServiceCollection serviceCollection)
        {
            // Unlike the TryAdd calls, AddTransient appends every time, so calling this twice
            // registers these services twice and the last registration is resolved.
            serviceCollection
                .AddGenAITargetModelFactoryDependencies()
                .AddTransient<IHttpHelper, HttpHelper>()
                .AddTransient<IServerController, ServerController>();

            return serviceCollection;
        }
    }
}
