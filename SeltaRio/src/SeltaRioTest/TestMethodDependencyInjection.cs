/*
 * Test helper: the service locator the connection-service fixtures take their objects from. Each
 * BeforeAll builds a fresh one holding one shared state manager, a trace that writes nowhere, and
 * the real connection step (controller and its service) of each flow under test.
 */
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using Microsoft.Extensions.DependencyInjection;
using SeltaRio.Controllers.Windows.Collectors.Compellent;
using SeltaRio.Controllers.Windows.Collectors.Networker;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Compellent;
using SeltaRio.Services.Windows.Collectors.Networker;
using System;

namespace SeltaRioTest
{
    public static class TestMethodDependencyInjection
    {
        private static IServiceProvider _serviceProvider;

        public static void BeforeAll()
        {
            _serviceProvider = new ServiceCollection()
                .AddSingleton<IStateManager, StateManager>()
                .AddSingleton<ITrace, VoidLogger>()
                .AddSingleton(s => new NetworkerConnectionController(s.GetRequiredService<IStateManager>(), s.GetRequiredService<ITrace>()))
                .AddSingleton(s => new NetworkerConnectionService(s.GetRequiredService<NetworkerConnectionController>(), s.GetRequiredService<IStateManager>()))
                .AddSingleton(s => new CompellentConnectionController(s.GetRequiredService<IStateManager>(), s.GetRequiredService<ITrace>()))
                .AddSingleton(s => new CompellentConnectionService(s.GetRequiredService<CompellentConnectionController>(), s.GetRequiredService<IStateManager>()))
                .BuildServiceProvider();
        }

        /// <summary>
        /// Only what BeforeAll registered is handed out; anything else throws.
        /// </summary>
        public static T GetFromServiceLocatorPrivateOnly<T>()
        {
            return _serviceProvider.GetRequiredService<T>();
        }
    }
}
