/*
 * Downloads a URL body as bytes through one shared HttpClient; non-success status codes, invalid
 * URLs and network errors are logged and return null.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace DorsaVio.Functions
{
    public static class HttpFunctions
    {
        private static readonly HttpClient __httpClient = new HttpClient();

        public static async Task<byte[]> _downloadAsync(string url)
        {
            byte[] result = null;
            try
            {
                result = await __httpClient.GetByteArrayAsync(url);
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("HttpFunctions", "_downloadAsync", ex);
            }
            return result;
        }
    }
}
