using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.ServiceModel;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;
using LH=WARPHook.Properties;
using Entities;
using Proxies.ThinDataServiceProxy;
using Microsoft.VisualBasic;

namespace WARPHook
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients reach this class only through the _Services
    /// interface, so any new public method must also be declared there.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class Services : _Services
    {
        public Services() { }

        /// <summary>
        /// The argument is ignored; the same fixed XML is always returned.
        /// </summary>
        public string GetVendorInfo(string vendorInfoXML)
        {
            return "<Vendor><Graphic>WARP</Graphic></Vendor>";
        }
        public bool VendorConfigUpdate(string strAdminPW)
        {
            try
            {
                // SyncUsers already reports its own failures, so this only turns its status text
                // into a bool.
                if (SyncUsers(strAdminPW).CompareTo("OK") == 0)
                    return true;
                return false;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Caught error in VendorConfigUpdate");
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return false;
            }
        }
        public bool VendorConfig(string strAdminPW)
        {
            try
            {
                if (SyncUsers(strAdminPW).CompareTo("OK") == 0)
                    return true;
                return false;
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("Caught error in VendorConfig");
                return false;
            }
        }
        public bool PostUpdate(string strAdminPW)
        {
            // Built outside the try because its constructor only creates an empty root element.
            XMLUpdate myXml = new XMLUpdate();
            try
            {
                string strProductXML = myXml.CreateProductXML();
                WARPCfg.Services PrintsObj = new WARPCfg.Services();
                PrintsObj.SetAllVendorDefinedCodes(ref strAdminPW, ref strProductXML);
                return true;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Caught error in PostUpdate: " + ex.Message);
                if (ex.InnerException != null) System.Windows.Forms.MessageBox.Show(ex.InnerException.Message);
                return false;
            }
        }

        public bool SetDataPath()
        {
            string strPath = "";
            try
            {
                // StartupPath has no trailing separator, hence the leading backslash; the stored
                // path keeps its trailing one.
                strPath = System.Windows.Forms.Application.StartupPath + @"\TS Cache\Data\";
                DirectoryInfo SpringboardFolder = new DirectoryInfo(strPath);
                if (!SpringboardFolder.Exists)
                    SpringboardFolder.Create();
                // Interaction.SaveSetting writes under the current user's VB and VBA Program
                // Settings registry key.
                Microsoft.VisualBasic.Interaction.SaveSetting("WARPEngine", "WARPEngineSettings", "WARPEngineDataPath", strPath);
                return true;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Caught error in SetDataPath");
                System.Windows.Forms.MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }
        public string GetVendorID()
        {
            string strVendorID = string.Empty;
            try
            {
                // The whole trimmed file text is the ID. An empty string is returned when the file
                // is missing or can't be read.
                string licenseFile = System.Windows.Forms.Application.StartupPath + @"\license.xlf";
                if (File.Exists(licenseFile))
                    strVendorID = File.ReadAllText(licenseFile).Trim();
                else
                    System.Windows.Forms.MessageBox.Show("No license file exists. Unable to get agency's IMS ID.");
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error in GetVendorID: " + ex.Message);
            }

            return strVendorID;
        }

        /// <summary>
        /// Returns only "OK" or "ERROR", and shows a message box on every failure instead of
        /// throwing.
        /// </summary>
        private string SyncUsers(string strAdminPW)
        {
            string strRet = "";
            string strXml = "";
            try
            {
                strXml = GetXMLforSyncUsers();
                WARPExchange.Services ExchObj = new WARPExchange.Services();
                strRet = (string)ExchObj.SyncUsers(ref strAdminPW, ref strXml);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error in SyncUsers: " + ex.Message);
                return "ERROR";
            }
            if (strRet == "OK")
                return strRet;
            else
            {
                System.Windows.Forms.MessageBox.Show("SyncUsers Did not work.");
                return "ERROR";
            }
        }

        private string GetXMLforSyncUsers()
        {
            XMLUser myXml = new XMLUser();
            return myXml.CreateUserXML();
        }

        private class XMLUser
        {
            /// <summary>
            /// Elements are appended to this one root, so a second call on the same instance would
            /// repeat every entry.
            /// </summary>
            XElement document;

            public XMLUser()
            {
                document = new XElement("SyncUsers");
            }

            public string CreateUserXML()
            {
                List<UsersView> Users;
                ThinDataServiceClient proxy = null;
                try
                {
                    proxy = ChannelBuilder.BuildThinProxy();
                    proxy.Open();
                    Users = proxy.GetUsers(true);
                    // The list is already received here, so the channel is torn down with Abort
                    // instead of a graceful close.
                    proxy.Abort();
                }
                catch (System.Exception ex)
                {
                    if (proxy != null) proxy.Abort();
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    if (ex.InnerException != null) System.Windows.Forms.MessageBox.Show(ex.InnerException.Message);
                    // The rethrow reaches the caller's own catch, which shows a further message
                    // box.
                    throw;
                }
                XElement Element = null;
                foreach (UsersView User in Users)
                {
                    Element = new XElement("User");
                    Element.Add(new XElement("Name", User.Login));
                    Element.Add(new XElement("Password", User.Password));

                    document.Add(Element);
                }
                return document.ToString();
            }
        }

        private class XMLUpdate
        {
            XElement document;

            public XMLUpdate()
            {
                document = new XElement("Products");
            }
            
            public string CreateProductXML()
            {
                List<TSVendorCodesView> TSVendorsVDC;
                ThinDataServiceClient proxy = null;
                try
                {
                    proxy = ChannelBuilder.BuildThinProxy();
                    proxy.Open();
                    TSVendorsVDC = proxy.GetTSVendorCodes();
                    proxy.Abort();
                }
                catch (System.Exception ex)
                {
                    if (proxy != null) proxy.Abort();
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    if (ex.InnerException != null) System.Windows.Forms.MessageBox.Show(ex.InnerException.Message);
                    throw;
                }
                XElement Element = null;
                foreach (TSVendorCodesView TSVDC in TSVendorsVDC)
                {
                    Element = new XElement("Product");
                    Element.Add(new XElement("ProductID", TSVDC.ProductID));
                    // The description goes in a child element that is also named "Product", nested
                    // inside the outer "Product".
                    Element.Add(new XElement("Product", TSVDC.Description));
                    Element.Add(new XElement("VDC", TSVDC.Code));
                    document.Add(Element);
                }
                return document.ToString();
            }
        }

        static class ChannelBuilder
        {
            public static ThinDataServiceClient BuildThinProxy()
            {
                Uri uri = GetThinServiceUrl();
                // Two minutes, used for all four open, close, send and receive timeouts.
                TimeSpan realTimeSpan = new TimeSpan(0, 2, 0);
                // In buffered mode WCF requires MaxBufferSize to equal MaxReceivedMessageSize, so
                // change both together.
                NetTcpBinding binding = new NetTcpBinding()
                {
                    Security = { Mode = SecurityMode.None },
                    TransferMode = TransferMode.Buffered,
                    CloseTimeout = realTimeSpan,
                    OpenTimeout = realTimeSpan,
                    ReceiveTimeout = realTimeSpan,
                    SendTimeout = realTimeSpan,
                    TransactionFlow = false,
                    TransactionProtocol = TransactionProtocol.OleTransactions,
                    HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                    ListenBacklog = 10,
                    MaxBufferPoolSize = int.MaxValue - 1,
                    MaxBufferSize = int.MaxValue - 1,
                    MaxConnections = 10,
                    MaxReceivedMessageSize = int.MaxValue - 1
                };
                ThinDataServiceClient client = new ThinDataServiceClient();
                client.Endpoint.Binding = binding;
                // Only the URI is replaced; identity and headers are carried over from the
                // endpoint the client was built with.
                client.Endpoint.Address = new EndpointAddress(uri, client.Endpoint.Address.Identity, client.Endpoint.Address.Headers);
                return client;
            }

            private static Uri GetThinServiceUrl()
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                System.ServiceModel.Configuration.ServiceModelSectionGroup serviceModelSection =
                    System.ServiceModel.Configuration.ServiceModelSectionGroup.GetSectionGroup(config);
                System.ServiceModel.Configuration.ChannelEndpointElementCollection epCol = serviceModelSection.Client.Endpoints;
                foreach (System.ServiceModel.Configuration.ChannelEndpointElement Element in epCol)
                {
                    // The first endpoint whose name contains "Thin" wins, so the order of client
                    // endpoints in the config decides which address is used.
                    if (Element.Name.Contains("Thin")) //make sure we get the right one (i.e. we are using a net.tcp binding)
                    {
                        return Element.Address;
                    }
                }
                // Callers get null when no client endpoint name contains "Thin".
                return null;
            }
        }
    }
}
