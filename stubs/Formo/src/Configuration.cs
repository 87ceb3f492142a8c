// A stand-in for the Formo package (not served), written from its one caller, ApiClientHelper
// (Solrelio.API/src/Support/ApiClientHelper.cs): `dynamic new Formo.Configuration()` and a
// member read such as `.ApplicationIdentifier`.
using System.Configuration;
using System.Dynamic;

namespace Formo
{
    /// <summary>
    /// Reads the appSettings of App.config by member name: a read of member X returns
    /// ConfigurationManager.AppSettings["X"], or null when the key is absent.
    /// </summary>
    public class Configuration : DynamicObject
    {
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = ConfigurationManager.AppSettings[binder.Name];
            return true;
        }
    }
}
