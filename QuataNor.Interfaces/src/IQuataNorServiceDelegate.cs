namespace QuataNor.Interfaces
{
    /// <summary>
    /// Implemented by the agent application so its service can report signals such as a termination request.
    /// </summary>
    public interface IQuataNorServiceDelegate
    {
        void HandleAgentServiceSignal(ServiceSignals signal, object state = null);
    }
}
