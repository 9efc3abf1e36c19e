using System.Net;
using System.Text;

namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// Web client for the program's requests to its web services; texts are read as UTF-8.
    /// </summary>
    public class DSWebClient : WebClient
    {
        public DSWebClient()
        {
            Encoding = Encoding.UTF8;
        }
    }
}
