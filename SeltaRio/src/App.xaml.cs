/*
 * The desktop program's entry: on start-up it hands over to CollectorInitializer, which checks the
 * metafile's expiry, shows the splash screen, initializes the application and goes on to the
 * introduction and the main menu. The windows then call AppRunner.ShutdownApplication, which ends
 * the program.
 */
using System.Windows;
using SeltaRio.Utility.Initializer;

namespace SeltaRio
{
    public partial class App : Application
    {
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            await CollectorInitializer.InitializeCollector(e);
        }
    }
}
