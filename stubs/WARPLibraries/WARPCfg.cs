// Stand-in for the host program's WARPCfg COM library, which cannot be had here:
// SetAllVendorDefinedCodes prints the ID, name and VDC of each product in the XML it is handed.
using System;
using System.Xml.Linq;

namespace WARPCfg
{
    public class Services
    {
        public void SetAllVendorDefinedCodes(ref string strAdminPW, ref string strProductXML)
        {
            foreach (XElement product in XElement.Parse(strProductXML).Elements("Product"))
                Console.WriteLine("SetAllVendorDefinedCodes: {0} {1} {2}", (string)product.Element("ProductID"),
                    (string)product.Element("Product"), (string)product.Element("VDC"));
        }
    }
}
