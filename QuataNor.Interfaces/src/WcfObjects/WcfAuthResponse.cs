namespace QuataNor.Interfaces.WcfObjects
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Outcome of a sign-in or token refresh done by the agent; User is set on success, ExceptionData may be set on failure.
    /// </summary>
    [DataContract]
    public class WcfAuthResponse
    {
        [DataMember]
        public bool IsSuccess { get; set; }

        [DataMember]
        public string AccessToken { get; set; }

        [DataMember]
        public string RefreshToken { get; set; }

        [DataMember]
        public WcfUserData User { get; set; }

        [DataMember]
        public WcfExceptionData ExceptionData { get; set; }
    }
}
