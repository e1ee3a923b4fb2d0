/*
 * Posts a JSON string to the API address read from ElraTor.ini and returns the response body. The
 * constructor must run first, since it reads the address and sets up the shared HttpClient with a
 * JSON Accept header and an authorization header. sendData logs the request, the response and any
 * error, and returns an empty string instead of throwing.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace ElraTor
{
    class Client
    {
        public string CONNECTION_URL;
        /// <summary>
        /// Static, so every Client shares one HttpClient, and each constructor call replaces it
        /// with a new one.
        /// </summary>
        static HttpClient client;
        private string configPath { get; set; }
        public Client(string configPath)
        {
            Logger.Log("[ELRATOR INFO]: Start Client");

            this.configPath = configPath;

            IniFile miArchivo;
            // The API address comes from key ApiUrl in section CONFIG of ElraTor.ini inside
            // configPath.
            miArchivo = new IniFile(configPath + "\\ElraTor.ini");
            CONNECTION_URL = miArchivo.Read("CONFIG", "ApiUrl");

            Logger.Log("[ELRATOR INFO]: API URL -> " + CONNECTION_URL);

            try
            {
                // The OR adds TLS 1.1 and 1.2 to the protocols already enabled for the whole
                // process rather than replacing them.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                client = new HttpClient();
                // new Uri throws when ApiUrl is missing or malformed, so the catch below logs it
                // and the client is left without a base address.
                client.BaseAddress = new Uri(CONNECTION_URL);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("authorization", "YOUR_API_KEY");
            }
            catch (Exception e)
            {
                Logger.Log("[ELRATOR ERROR]: Error in HTTP instance");
                Logger.Log(e.ToString());
            }
        }

        /// <summary>
        /// Returns the response body, or an empty string when the request fails, also when ApiUrl
        /// is missing or not a valid URI.
        /// </summary>
        public async Task<string> sendData(string data)
        {
            Logger.Log("[ELRATOR INFO]: Sending data");
            Logger.Log("[ELRATOR INFO]:" + data);
            try
            {
               HttpContent body = new StringContent(data, Encoding.UTF8, "application/json");
                // The full CONNECTION_URL is passed as the request URI, so the post goes to that
                // address itself.
                var response = await client.PostAsync(CONNECTION_URL, body);

                Logger.Log(response.ToString());

                // Throws for any status outside 2xx, and the catch turns that into the
                // empty-string result.
                response.EnsureSuccessStatusCode();

                string content = await response.Content.ReadAsStringAsync();
                Logger.Log("[ELRATOR INFO]: Server response");
                Logger.Log(content);
                return content;
            }
            catch (Exception e)
            {
                Logger.Log("[ELRATOR ERROR] Failure server response]");
                Logger.Log(e.ToString());
                return "";
            }
        }

    }
}
