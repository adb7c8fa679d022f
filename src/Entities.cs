using System.Runtime.Serialization;

namespace Entities
{
    /// <summary>
    /// Property names are the serialized member names, so renaming one changes what the service
    /// exchanges.
    /// </summary>
    [DataContract]
    public class UsersView
    {
        [DataMember]
        public string Login { get; set; }
        [DataMember]
        public string Password { get; set; }
    }

    [DataContract]
    public class TSVendorCodesView
    {
        [DataMember]
        public string ProductID { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string Code { get; set; }
    }
}
