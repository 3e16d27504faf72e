/*
 * Declares the callback type for application-exit notifications, which receives the exit
 * arguments.
 */
namespace SeltaRio
{
    public delegate void ApplicationExitEventHandler(ApplicationExitEventHandlerArgs args);
}
