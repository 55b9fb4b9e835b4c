using System;
using System.Configuration;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceModel;

namespace brandui
{
    [ServiceContract]
    public interface ILicenseService
    {
        [OperationContract]
        string RegisterProduct(direktdata data);
        [OperationContract]
        string export(string serial);
        [OperationContract]
        string getSubscriptions(string serial);
        [OperationContract]
        string getSubscriptionsVersion(string serial);
        [OperationContract]
        string gettotaldays(string serial);
        [OperationContract]
        string getminregdate(string serial);
        [OperationContract]
        string updateSubscriptions(string serial, string status);
    }

    /// <summary>
    /// Client of the licence service, at the address of the LicenseServiceAddress setting.
    /// </summary>
    public class GetLicenseBL
    {
        public string Address
        {
            get
            {
                if (GblVal.LocalConfiguration != null && GblVal.LocalConfiguration.AppSettings.Settings["LicenseServiceAddress"] != null)
                    return GblVal.LocalConfiguration.AppSettings.Settings["LicenseServiceAddress"].Value;
                return ConfigurationManager.AppSettings["LicenseServiceAddress"];
            }
        }

        public bool IsAddressAvailable()
        {
            try
            {
                Uri uri = new Uri(Address);
                using (TcpClient client = new TcpClient())
                {
                    return client.ConnectAsync(uri.Host, uri.Port).Wait(5000) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsNetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        ILicenseService Channel()
        {
            return new ChannelFactory<ILicenseService>(new BasicHttpBinding(), new EndpointAddress(Address)).CreateChannel();
        }

        public string RegisterProduct(direktdata data) { return Channel().RegisterProduct(data); }
        public string export(string serial) { return Channel().export(serial); }
        public string getSubscriptions(string serial) { return Channel().getSubscriptions(serial); }
        public string getSubscriptionsVersion(string serial) { return Channel().getSubscriptionsVersion(serial); }
        public string gettotaldays(string serial) { return Channel().gettotaldays(serial); }
        public string getminregdate(string serial) { return Channel().getminregdate(serial); }
        public string updateSubscriptions(string serial, string status) { return Channel().updateSubscriptions(serial, status); }
    }
}
