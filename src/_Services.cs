namespace WARPHook
{
    /// <summary>
    /// The COM-visible contract that Services exposes to its host.
    /// </summary>
    public interface _Services
    {
        bool VendorConfigUpdate(string strAdminPW);
        bool VendorConfig(string strAdminPW);
        bool PostUpdate(string strAdminPW);
        bool SetDataPath();
        string GetVendorID();
        string GetVendorInfo(string vendorInfoXML);
    }
}
