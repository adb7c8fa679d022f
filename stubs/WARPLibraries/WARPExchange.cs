// Stand-in for the host program's WARPExchange COM library, which cannot be had here:
// SyncUsers prints the name of each user in the XML it is handed and answers "OK".
using System;
using System.Xml.Linq;

namespace WARPExchange
{
    public class Services
    {
        public object SyncUsers(ref string strAdminPW, ref string strXml)
        {
            foreach (XElement user in XElement.Parse(strXml).Descendants("User"))
                Console.WriteLine("SyncUsers: " + (string)user.Element("Name"));
            return "OK";
        }
    }
}
