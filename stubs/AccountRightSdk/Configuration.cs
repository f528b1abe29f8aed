// Stand-in for the MYOB AccountRight API SDK, which is not served here: the API's address and
// the credentials and sign-in tokens that its requests carry.
using System;

namespace MYOB.AccountRight.SDK
{
    public interface IApiConfiguration
    {
        string ApiBaseUrl { get; }
    }

    public class ApiConfiguration : IApiConfiguration
    {
        public string ApiBaseUrl { get; private set; }

        public ApiConfiguration(string apiBaseUrl)
        {
            ApiBaseUrl = apiBaseUrl;
        }

        /// <summary>Only the address is kept: the sign-in stand-in needs none of the others.</summary>
        public ApiConfiguration(string clientId, string clientSecret, string redirectUrl, string apiBaseUrl, bool ignored)
            : this(apiBaseUrl) { }
    }

    public interface ICompanyFileCredentials
    {
        string Username { get; }
        string Password { get; }
    }

    public class CompanyFileCredentials : ICompanyFileCredentials
    {
        public string Username { get; private set; }
        public string Password { get; private set; }

        public CompanyFileCredentials(string userName, string password)
        {
            Username = userName;
            Password = password;
        }
    }

    public interface IOAuthKeyService
    {
        OAuthTokens OAuthResponse { get; set; }
    }

    public class OAuthTokens
    {
        public string AccessToken { get; set; }
        public DateTime ExpiresAt { get; set; }

        public bool HasExpired
        {
            get { return DateTime.Now >= ExpiresAt; }
        }
    }
}
