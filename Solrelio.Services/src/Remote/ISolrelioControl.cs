/*
 * WCF contract through which a client passes a request URI string to the control service.
 */
namespace Solrelio.Services.Remote
{
    using System.ServiceModel;

    [ServiceContract(Namespace = "http://windows.typeshop.example")]
    public interface ISolrelioControl
    {
        [OperationContract]
        void ProcessRequestUri(string requestUri);
    }
}
