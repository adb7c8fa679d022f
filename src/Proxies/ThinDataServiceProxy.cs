using System.Collections.Generic;
using System.ServiceModel;
using Entities;

namespace Proxies.ThinDataServiceProxy
{
    /// <summary>
    /// ConfigurationName must match the contract named in the client endpoint configuration.
    /// </summary>
    [ServiceContract(ConfigurationName = "ThinDataServiceProxy.IThinDataService")]
    public interface IThinDataService
    {
        [OperationContract]
        List<UsersView> GetUsers(bool activeOnly);

        [OperationContract]
        List<TSVendorCodesView> GetTSVendorCodes();
    }

    public partial class ThinDataServiceClient : ClientBase<IThinDataService>, IThinDataService
    {
        /// <summary>
        /// The endpoint and binding come from the configuration entry for that contract name.
        /// </summary>
        public ThinDataServiceClient() { }

        public List<UsersView> GetUsers(bool activeOnly)
        {
            // Calls go through the shared channel, so a faulted channel makes later calls throw.
            return base.Channel.GetUsers(activeOnly);
        }

        public List<TSVendorCodesView> GetTSVendorCodes()
        {
            return base.Channel.GetTSVendorCodes();
        }
    }
}
