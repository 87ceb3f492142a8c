namespace QuataNor.Interfaces
{
    /// <summary>
    /// Why the agent is asked to terminate.
    /// </summary>
    public enum TerminationReasons
    {
        Normal
    }
}
