// Stand-in for the phone's way out to the network: which server the phone's HTTP requests reach.
// The client's URLs name the real servers; the host and the tests send every WebClient and
// HttpWebRequest call to the replacement server (stubs/GalnetixServer) by making it the default
// proxy, so each request still names its own host.
namespace Microsoft.Phone.Net.NetworkInformation
{
    using System;
    using System.Net;

    public static class PhoneNetwork
    {
        /// <summary>The variable that names the server when no URL is given.</summary>
        public const string ServerVariable = "GALNETIX_SERVER";

        /// <summary>Sends the phone's requests through the server at url (e.g. http://127.0.0.1:5000); with no url, through the one GALNETIX_SERVER names, and if none is named they go out directly.</summary>
        public static void UseServer(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                url = Environment.GetEnvironmentVariable(ServerVariable);
            }

            if (!string.IsNullOrEmpty(url))
            {
                WebRequest.DefaultWebProxy = new WebProxy(new Uri(url));
            }
        }
    }
}
