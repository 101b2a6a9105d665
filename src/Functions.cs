using System.Net;
using System.Text;

namespace Functions
{
    public class Functions
    {
        /// <summary>
        /// Downloads the page at url and returns its text, read as UTF-8.
        /// </summary>
        public static string GetWebPageData(string url)
        {
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                return client.DownloadString(url);
            }
        }
    }
}
