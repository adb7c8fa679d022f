// Replacement for the data service, a server of the hook's maker that cannot be had here.
// It hosts the proxy's service contract over net.tcp and answers from an XML data file:
//   ThinDataService.exe net.tcp://localhost:8523/ThinDataService data.xml
// with data.xml holding <User Login="" Password="" Active="true|false"/> and
// <VendorCode ProductID="" Description="" Code=""/> elements under one root.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using Entities;
using Proxies.ThinDataServiceProxy;

namespace ThinDataService
{
    public class DataService : IThinDataService
    {
        public static string DataFile;

        public List<UsersView> GetUsers(bool activeOnly)
        {
            return XElement.Load(DataFile).Elements("User")
                .Where(u => !activeOnly || (string)u.Attribute("Active") == "true")
                .Select(u => new UsersView { Login = (string)u.Attribute("Login"), Password = (string)u.Attribute("Password") })
                .ToList();
        }

        public List<TSVendorCodesView> GetTSVendorCodes()
        {
            return XElement.Load(DataFile).Elements("VendorCode")
                .Select(c => new TSVendorCodesView { ProductID = (string)c.Attribute("ProductID"),
                    Description = (string)c.Attribute("Description"), Code = (string)c.Attribute("Code") })
                .ToList();
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            DataService.DataFile = args[1];
            ServiceHost host = new ServiceHost(typeof(DataService));
            host.AddServiceEndpoint(typeof(IThinDataService), new NetTcpBinding(SecurityMode.None), args[0]);
            host.Open();
            Console.WriteLine("ThinDataService listening at " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
