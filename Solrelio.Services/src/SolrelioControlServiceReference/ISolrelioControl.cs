namespace Solrelio.Services.SolrelioControlServiceReference
{
    using System;
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Threading.Tasks;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace="http://windows.typeshop.example", ConfigurationName="SolrelioControlServiceReference.ISolrelioControl")]
    public interface ISolrelioControl
    {

        [OperationContract(Action="http://windows.typeshop.example/ISolrelioControl/ProcessRequestUri", ReplyAction="http://windows.typeshop.example/ISolrelioControl/ProcessRequestUriResponse")]
        void ProcessRequestUri(string requestUri);
        
        [OperationContract(Action="http://windows.typeshop.example/ISolrelioControl/ProcessRequestUri", ReplyAction="http://windows.typeshop.example/ISolrelioControl/ProcessRequestUriResponse")]
        Task ProcessRequestUriAsync(string requestUri);
    }
}
