/*
 * Runs the one-time startup sequence: target manager setup, an expiry check, then application
 * setup behind a splash screen kept open for at least three seconds, and finally the move to the
 * introduction phase.
 */
using System.Threading.Tasks;
using SeltaRio.Controllers.Windows.Introduction.SplashScreen;
using SeltaRio.Helper;


namespace SeltaRio.Utility.Initializer
{
    public static class CollectorInitializer
    {
        public static bool IsInitialized { get; private set; } = false;
        private static double MinimumSplashScreenTimeMs = 3000;

        public static async Task InitializeCollector(System.Windows.StartupEventArgs e)
        {
            if (IsInitialized)
                return;

            AppRunner.InitializeTargetManager(null, null);
            await HandleInitialization(e);
            // The flag is set even when the expiry check ends initialization early, so a later
            // call does nothing either way.
            IsInitialized = true;
        }

        private static async Task HandleInitialization(System.Windows.StartupEventArgs e)
        {
            if (MetaFileHelper.HandleMetaExpiration())
            {
                return;
            }

            SplashScreenController splashScreenController = new SplashScreenController();
            splashScreenController.OpenWindow();

            // The stopwatch starts before InitializeApplication, so the setup time counts toward
            // the minimum splash time.
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            AppRunner.InitializeApplication(e);

            await WaitMinimumTime(sw);

            splashScreenController.CloseWindow();

            InitializationEnd();
        }

        private static async Task WaitMinimumTime(System.Diagnostics.Stopwatch sw)
        {
            // If setup took 1200 ms, the remaining 1800 ms are awaited; at 3000 ms or more no
            // delay happens.
            double timeRemaining = MinimumSplashScreenTimeMs - sw.ElapsedMilliseconds;

            if (timeRemaining > 0)
            {
                await Task.Delay((int)timeRemaining);
            }
        }

        private static void InitializationEnd()
        {
            AppRunner.ProceedToIntroductionPhase();
            MetaFileHelper.StartCaptureNewSoftwareVersionAvailable(Properties.Settings.Default.SoftwareUpdateEnabled);
        }
    }
}
