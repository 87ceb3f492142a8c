namespace QuataNor.Interfaces.WcfObjects
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// An exception raised in the agent, carried by type name and message.
    /// </summary>
    [DataContract]
    public class WcfExceptionData
    {
        [DataMember]
        public string TypeName { get; set; }

        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Rebuilds the exception as <typeparamref name="T" />, which needs a constructor taking the message.
        /// </summary>
        public T ToException<T>() where T : Exception
        {
            // A null message would match every one-reference-argument constructor, so it is passed as empty.
            return (T)Activator.CreateInstance(typeof(T), Message ?? string.Empty);
        }
    }
}
