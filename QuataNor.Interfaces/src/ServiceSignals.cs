namespace QuataNor.Interfaces
{
    /// <summary>
    /// Signals the agent service sends to its delegate.
    /// </summary>
    public enum ServiceSignals
    {
        Terminate
    }
}
