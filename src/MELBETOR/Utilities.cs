/*
 * Posts a JSON string to a web-service method and returns the reply body minus its first and last
 * characters, or an empty string on any failure. Callers wait for it synchronously.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace MELBETOR
{
    public class Utilities
    {
        public string GetJsonData(string sParameter, string sMethodName)
        {
            string sURLPath = Constants.ServiceURL + sMethodName;

            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromMilliseconds(10000);

            httpClient.BaseAddress = new Uri(sURLPath);
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            System.Net.Http.HttpContent httpContent = null;
            // A null parameter sends a POST with no body.
            if (sParameter != null)
            {
                httpContent = new StringContent(sParameter, Encoding.UTF8, "application/json");
            }

            var sReturn = string.Empty;
            try
            {
                var postTask = httpClient.PostAsync(sURLPath, httpContent);
                // Blocks until the reply arrives or the 10-second timeout passes. A timeout or
                // network error is caught and returns empty, as does a non-success status.
                var response = postTask.Result;
                if (response.IsSuccessStatusCode)
                {
                    sReturn = response.Content.ReadAsStringAsync().Result;
                    sReturn = sReturn.Substring(1, sReturn.Length-2);
                }
            }

            catch (Exception)
            {
            }

     
            return sReturn;
        }
    }
}
