// Stand-in for the MYOB AccountRight API SDK, which is not served here: sends one request over
// HTTP with JSON and turns any failure into ApiCommunicationException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace MYOB.AccountRight.SDK
{
    internal class ApiResponse
    {
        public HttpStatusCode StatusCode;
        public string Body;
        public string Location;
    }

    internal static class ApiRequest
    {
        public const string CloudUrlSetting = "ACCOUNTRIGHT_CLOUD_API_URL";
        private static readonly string[] CloudApiUrls =
            { "https://api.myob.com/accountright", "https://ar1.api.myob.com/accountright" };

        private class ErrorBody
        {
            public List<Error> Errors { get; set; }
        }

        /// <summary>
        /// A cloud address goes to the address the setting names, keeping what follows
        /// /accountright; without the setting nothing is sent there.
        /// </summary>
        internal static Uri Resolve(string url)
        {
            foreach (string cloudUrl in CloudApiUrls)
            {
                if (!url.StartsWith(cloudUrl, StringComparison.OrdinalIgnoreCase)) continue;
                string setting = Environment.GetEnvironmentVariable(CloudUrlSetting);
                if (string.IsNullOrEmpty(setting))
                    throw new ApiCommunicationException("Request to " + url + " not sent",
                        new InvalidOperationException(CloudUrlSetting + " is not set, so nothing is sent to " + cloudUrl), null);
                // The MYOB SDK sends cloud requests to the cloud address itself; this stub sends
                // them only to the address the setting names.
                return new Uri(setting.TrimEnd('/') + url.Substring(cloudUrl.Length));
            }
            return new Uri(url);
        }

        public static ApiResponse Send(string method, string url, ICompanyFileCredentials credentials, IOAuthKeyService keyService, object entity)
        {
            Uri uri = Resolve(url);
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = method;
                request.Accept = "application/json";
                if (credentials != null)
                    request.Headers["x-myobapi-cftoken"] = Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(credentials.Username + ":" + credentials.Password));
                // The MYOB SDK also sends its developer key and API version headers; this stub
                // sends only the company file token and the bearer token.
                if (keyService != null && keyService.OAuthResponse != null)
                    request.Headers[HttpRequestHeader.Authorization] = "Bearer " + keyService.OAuthResponse.AccessToken;
                if (entity != null)
                {
                    byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(entity));
                    request.ContentType = "application/json";
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return new ApiResponse
                    {
                        StatusCode = response.StatusCode,
                        Body = ReadBody(response),
                        Location = response.Headers[HttpResponseHeader.Location]
                    };
                }
            }
            catch (WebException ex)
            {
                List<Error> errors = null;
                if (ex.Response != null)
                {
                    using (ex.Response)
                    {
                        try { errors = JsonConvert.DeserializeObject<ErrorBody>(ReadBody(ex.Response)).Errors; }
                        catch (Exception) { /* a body that is not the error JSON leaves the list empty */ }
                    }
                }
                throw new ApiCommunicationException(method + " " + uri + " failed: " + ex.Message, ex, errors);
            }
        }

        private static string ReadBody(WebResponse response)
        {
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
