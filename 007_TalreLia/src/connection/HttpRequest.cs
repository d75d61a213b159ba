/*
 * Sends form-encoded POST requests and builds URL-encoded query strings from ordered key/value
 * pairs. Both helpers log failures through Logger instead of throwing, returning false or a
 * possibly partial string.
 */
using TalreLia.utils;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TalreLia.connection
{
    public static class HttpRequest
    {
        /// <summary>
        /// Returns true only for status 200, so a 201 or 204 response yields false. A logged
        /// HttpRequestException also yields false; other exception types propagate to the caller.
        /// </summary>
        public static async Task<bool> SendPostAsync(string url, Dictionary<string, string> content)
        {
            bool isOk = false;
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(content));
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        isOk = true;
                    }
                }
                catch (HttpRequestException e)
                {
                    Logger.Log(e.ToString());
                }
            }
            return isOk;
        }

        public static string getPostDataString(List<Pair<string, string>> values)
        {
            StringBuilder result = new StringBuilder();

            try
            {
                // Keeps list order and adds the separator only between pairs: [(a,1),(b,"x y")]
                // gives "a=1&b=x+y".
                for (int i = 0; i < values.Count; i++)
                {
                    Pair<string, string> pair = values[i];
                    result.Append(WebUtility.UrlEncode(pair.first));
                    result.Append("=");
                    result.Append(WebUtility.UrlEncode(pair.second));

                    if (i != values.Count - 1)
                    {
                        result.Append("&");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(e.ToString());
            }

            return result.ToString();
        }
    }
}
