namespace Signals_Basic
{
    /// <summary>
    /// Raised through Main.updateAvailable when a newer version of the program is known.
    /// </summary>
    public delegate void UpdateAvailable();
}
