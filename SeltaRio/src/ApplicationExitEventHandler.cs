/*
 * Delegate type for handlers that take one ApplicationExitEventHandlerArgs and return nothing.
 */
namespace SeltaRio
{
    public delegate void ApplicationExitEventHandler(ApplicationExitEventHandlerArgs args);
}
