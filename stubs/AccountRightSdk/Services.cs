// Stand-in for the MYOB AccountRight API SDK, which is not served here: the services that list
// company files, read a company's details, and read and write one resource of a company file.
using System;
using System.Net;
using MYOB.AccountRight.SDK.Contracts;
using MYOB.AccountRight.SDK.Contracts.Version2;
using Newtonsoft.Json;

namespace MYOB.AccountRight.SDK.Services
{
    public class CompanyFileService
    {
        private readonly IApiConfiguration configuration;
        private readonly IOAuthKeyService keyService;

        public CompanyFileService(IApiConfiguration configuration) : this(configuration, null, null) { }

        /// <summary>The second argument is taken and ignored by this stand-in.</summary>
        public CompanyFileService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
        {
            this.configuration = configuration;
            this.keyService = keyService;
        }

        /// <summary>
        /// Lists the company files at the configuration's address and answers through the
        /// callbacks before it returns.
        /// </summary>
        public void GetRange(Action<HttpStatusCode, CompanyFile[]> onComplete, Action<Uri, Exception> onError)
        {
            string url = configuration.ApiBaseUrl.TrimEnd('/') + "/";
            ApiResponse response;
            try
            {
                response = ApiRequest.Send("GET", url, null, keyService, null);
            }
            catch (ApiCommunicationException ex)
            {
                onError(new Uri(url), ex);
                return;
            }
            onComplete(response.StatusCode, JsonConvert.DeserializeObject<CompanyFile[]>(response.Body));
        }
    }

    public class CompanyService
    {
        private readonly IOAuthKeyService keyService;

        /// <summary>The first two arguments are taken and ignored: a company file names its own address.</summary>
        public CompanyService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
        {
            this.keyService = keyService;
        }

        public Company Get(CompanyFile cf, ICompanyFileCredentials credentials, object ignored)
        {
            ApiResponse response = ApiRequest.Send("GET", cf.Uri.ToString().TrimEnd('/') + "/Company", credentials, keyService, null);
            return JsonConvert.DeserializeObject<Company>(response.Body);
        }
    }

    /// <summary>
    /// Reads and writes the records under one resource path of a company file.
    /// </summary>
    public abstract class ResourceService<T> where T : BaseEntity
    {
        private readonly IOAuthKeyService keyService;
        private readonly string path;

        protected ResourceService(IOAuthKeyService keyService, string path)
        {
            this.keyService = keyService;
            this.path = path;
        }

        private string ResourceUrl(CompanyFile cf)
        {
            return cf.Uri.ToString().TrimEnd('/') + "/" + path;
        }

        /// <summary>The query may start with '?' or not; the last argument is ignored.</summary>
        public PagedCollection<T> GetRange(CompanyFile cf, string query, ICompanyFileCredentials credentials, object ignored)
        {
            string url = ResourceUrl(cf);
            if (!string.IsNullOrEmpty(query)) url += "?" + query.TrimStart('?');
            return JsonConvert.DeserializeObject<PagedCollection<T>>(ApiRequest.Send("GET", url, credentials, keyService, null).Body);
        }

        /// <summary>Returns the new record's URI, from the answer's Location header.</summary>
        public string Insert(CompanyFile cf, T entity, ICompanyFileCredentials credentials)
        {
            return ApiRequest.Send("POST", ResourceUrl(cf), credentials, keyService, entity).Location;
        }

        /// <summary>Returns the URI that the server answers with.</summary>
        public string Update(CompanyFile cf, T entity, ICompanyFileCredentials credentials)
        {
            return ApiRequest.Send("PUT", ResourceUrl(cf) + "/" + entity.UID, credentials, keyService, entity).Location;
        }
    }
}
