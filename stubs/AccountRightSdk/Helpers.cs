// Stand-in for the MYOB AccountRight API SDK's sample helpers, which are not served here. The
// sign-in they do is MYOB's sign-in service, which is not rebuilt: nothing is shown or sent, and
// the code and tokens are made up here.
using System;
using MYOB.AccountRight.SDK;

namespace MYOBApi.CSharp.Helpers
{
    public class OAuthKeyService : IOAuthKeyService
    {
        public OAuthTokens OAuthResponse { get; set; }
    }

    public static class OAuthLogin
    {
        /// <summary>Shows no sign-in window and answers with a fixed code.</summary>
        public static string GetAuthorizationCode(IApiConfiguration configuration)
        {
            return "stand-in-authorisation-code";
        }
    }

    public class OAuthService
    {
        public OAuthService(IApiConfiguration configuration) { }

        /// <summary>Sends nothing: the tokens name the code and expire 20 minutes from now.</summary>
        public OAuthTokens GetTokens(string code)
        {
            return new OAuthTokens
            {
                AccessToken = "access-" + code,
                ExpiresAt = DateTime.Now.AddMinutes(20)
            };
        }
    }
}
