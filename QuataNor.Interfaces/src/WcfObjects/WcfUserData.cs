namespace QuataNor.Interfaces.WcfObjects
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The signed-in user as the agent passes it to the application.
    /// </summary>
    [DataContract]
    public class WcfUserData
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string LastName { get; set; }
    }
}
