/*
 * Callback signature that reports a signal together with a visual aspect.
 */
namespace SimpleSignals
{
    public delegate void LogAspectChange(Signal signal, Signal.VisualAspect aspect);
}
