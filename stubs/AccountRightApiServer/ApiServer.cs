// Stand-in for the AccountRight API server: answers on loopback, port 8080, path /accountright/,
// from a JSON data file of company files and their records by resource path. Inserts and updates
// are kept in memory while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace AccountRightApiServer
{
    public class ApiServer
    {
        public const string LocalUrl = "http://localhost:8080/accountright/";
        private const int Port = 8080;

        private readonly JArray companyFiles;
        private readonly HttpListener listener = new HttpListener();

        public ApiServer(string dataFile)
        {
            companyFiles = (JArray)JObject.Parse(File.ReadAllText(dataFile))["CompanyFiles"];
            listener.Prefixes.Add(LocalUrl);
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/accountright/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; } // the listener was stopped
                try { Answer(context); }
                catch (Exception ex)
                {
                    try { Reply(context, 500, Errors("InternalError", ex.Message)); }
                    catch (Exception) { } // the client has gone
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string root = "http://" + request.Url.Host + ":" + Port + "/accountright/";
            string[] path = request.Url.AbsolutePath.Split('/').Skip(2).Where(s => s.Length > 0).Select(Uri.UnescapeDataString).ToArray();
            if (path.Length == 0)
            {
                Reply(context, 200, new JArray(companyFiles.Select(cf => new JObject(
                    new JProperty("Id", cf["Id"]), new JProperty("Name", cf["Name"]), new JProperty("Uri", root + cf["Id"])))));
                return;
            }
            JObject file = companyFiles.Children<JObject>().FirstOrDefault(cf => string.Equals((string)cf["Id"], path[0], StringComparison.OrdinalIgnoreCase));
            if (file == null)
            {
                Reply(context, 404, Errors("CompanyFileNotFound", "No company file " + path[0]));
                return;
            }
            string token = Convert.ToBase64String(Encoding.UTF8.GetBytes(file["UserName"] + ":" + file["Password"]));
            // Only the company file token is checked here; the bearer token and developer key
            // headers that the cloud AccountRight API requires are never looked at.
            if (request.Headers["x-myobapi-cftoken"] != token)
            {
                Reply(context, 401, Errors("AccessDenied", "The user name or password is wrong for " + file["Name"]));
                return;
            }
            string fileUri = root + file["Id"];
            string resource = string.Join("/", path.Skip(1));
            JObject records = (JObject)file["Records"];
            switch (request.HttpMethod)
            {
                case "GET":
                    if (resource == "Company") Reply(context, 200, file["Company"]);
                    else List(context, fileUri, resource, records);
                    break;
                case "POST":
                    Guid uid = Guid.NewGuid();
                    JObject record = ReadBody(request);
                    record["UID"] = uid;
                    if (records[resource] == null) records[resource] = new JArray();
                    ((JArray)records[resource]).Add(record);
                    context.Response.Headers["Location"] = fileUri + "/" + resource + "/" + uid;
                    Reply(context, 201, null);
                    break;
                case "PUT":
                    Update(context, fileUri, string.Join("/", path.Skip(1).Take(path.Length - 2)), path.Last(), records);
                    break;
                default:
                    Reply(context, 405, Errors("MethodNotAllowed", request.HttpMethod + " is not answered"));
                    break;
            }
        }

        /// <summary>
        /// The records under the path or any path below it that pass $filter, then $skip and $top;
        /// Count is the number that pass.
        /// </summary>
        private void List(HttpListenerContext context, string fileUri, string resource, JObject records)
        {
            Dictionary<string, string> query = context.Request.Url.Query.TrimStart('?').Split('&').Where(p => p.Length > 0)
                .Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : "");
            string filter, top, skip;
            query.TryGetValue("$filter", out filter);
            List<JObject> matches;
            int skipCount, topCount = int.MaxValue;
            try
            {
                Func<JObject, bool> passes = ODataFilter.Parse(filter);
                matches = records.Properties()
                    .Where(p => p.Name.Equals(resource, StringComparison.OrdinalIgnoreCase) || p.Name.StartsWith(resource + "/", StringComparison.OrdinalIgnoreCase))
                    .SelectMany(p => p.Value.Children<JObject>()).Where(passes).ToList();
                skipCount = query.TryGetValue("$skip", out skip) ? int.Parse(skip) : 0;
                // Without $top, every match comes back in one page here, while the AccountRight
                // API pages its lists by default.
                if (query.TryGetValue("$top", out top)) topCount = int.Parse(top);
            }
            catch (FormatException ex)
            {
                Reply(context, 400, Errors("InvalidQuery", ex.Message));
                return;
            }
            string next = null;
            if (skipCount + topCount < matches.Count)
                next = fileUri + "/" + resource + "?" + (filter == null ? "" : "$filter=" + Uri.EscapeDataString(filter) + "&")
                    + "$top=" + topCount + "&$skip=" + (skipCount + topCount);
            Reply(context, 200, new JObject(
                new JProperty("Items", new JArray(matches.Skip(skipCount).Take(topCount))),
                new JProperty("NextPageLink", next),
                new JProperty("Count", matches.Count)));
        }

        private void Update(HttpListenerContext context, string fileUri, string resource, string uidText, JObject records)
        {
            Guid uid;
            JArray list = records[resource] as JArray;
            JObject old = list == null || !Guid.TryParse(uidText, out uid) ? null
                : list.Children<JObject>().FirstOrDefault(r => (Guid?)r["UID"] == uid);
            if (old == null)
            {
                Reply(context, 404, Errors("RecordNotFound", "No record " + uidText + " in " + resource));
                return;
            }
            JObject record = ReadBody(context.Request);
            record["UID"] = old["UID"];
            // The body replaces the stored record whole, and its RowVersion is neither checked nor
            // changed, while the AccountRight API uses RowVersion to refuse an update made from
            // stale data.
            old.Replace(record);
            context.Response.Headers["Location"] = fileUri + "/" + resource + "/" + old["UID"];
            Reply(context, 200, null);
        }

        private static JObject ReadBody(HttpListenerRequest request)
        {
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return JObject.Parse(reader.ReadToEnd());
        }

        private static JObject Errors(string name, string message)
        {
            return new JObject(new JProperty("Errors", new JArray(new JObject(
                new JProperty("Name", name), new JProperty("Message", message),
                new JProperty("AdditionalDetails", null), new JProperty("ErrorCode", 0)))));
        }

        private static void Reply(HttpListenerContext context, int status, JToken body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body == null ? "" : body.ToString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
