/*
 * Holds twelve string values as a data contract named direktdata with an empty namespace, so
 * serializers honouring DataContract read and write it under that element name without an XML
 * namespace. Every property only passes through to its private backing field with no checks or
 * conversion, and each may be null.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;


namespace brandui
{
    /// <summary>
    /// Name and Namespace fix the serialized form apart from the CLR type, so renaming or moving
    /// the class does not change it.
    /// </summary>
    [DataContract(Name="direktdata",Namespace="")]
    public class direktdata
    {
        /// <summary>
        /// Backing fields carry no DataMember; serialization goes through the public properties, so
        /// only property names appear in the output.
        /// </summary>
        private string authcode;
        private string productname;
        private string serialkey;
        private string hardwareserial;
        private string macaddress;
        private string username;
        private string password;
        private string applicationcode;
        private string email;
        private string phone;
        private string address;
        private string companyname;

        /// <summary>
        /// No DataMember sets Name or Order, so each element is named after its property, such as
        /// AuthCode, and the data contract serializer emits them alphabetically rather than in
        /// declaration order.
        /// </summary>
        [DataMember]
        public string AuthCode
        {
            get { return authcode; }
            set { authcode = value; }
        }
        [DataMember]
        public string ProductName
        {
            get { return productname; }
            set { productname = value; }
        }
        [DataMember]
        public string SerialKey
        {
            get { return serialkey; }
            set { serialkey = value; }
        }
        [DataMember]
        public string HardwareSerial
        {
            get { return hardwareserial; }
            set { hardwareserial = value; }
        }
        [DataMember]
        public string MACAddress
        {
            get { return macaddress; }
            set { macaddress = value; }
        }
        [DataMember]
        public string UserName
        {
            get { return username; }
            set { username = value; }
        }
        [DataMember]
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        [DataMember]
        public string ApplicationCode
        {
            get { return applicationcode; }
            set { applicationcode = value; }
        }
        [DataMember]
        public string Email
        {
            get { return email; }
            set { email = value; }
        }
        [DataMember]
        public string Phone
        {
            get { return phone; }
            set { phone = value; }
        }
        [DataMember]
        public string Address
        {
            get { return address; }
            set { address = value; }
        }
        [DataMember]
        public string CompanyName
        {
            get { return companyname; }
            set { companyname = value; }
        }

    }
}
