/*
 * Holds shared connection state: key service, API configuration, credentials, chosen company file
 * and its details, and the user name and password. The fields are public and static, so any code
 * can replace them, and nothing here sets them, so each starts as null.
 */
using System.Windows.Forms;
using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts;
using MYOB.AccountRight.SDK.Contracts.Version2;
using MYOB.AccountRight.SDK.Contracts.Version2.Inventory;

namespace EvnoTia.ARScan.Data.AccountRightDBLib
{
    public static class AccountRightDBGlobals
    {
        public static IOAuthKeyService MyOAuthKeyService;
        public static IApiConfiguration MyAPIConfiguration;
        public static ICompanyFileCredentials MyCompanyFileCredentials;
        public static CompanyFile MyCompanyFile;
        public static Company MyCompanyDetails;
        public static string MyARDBUserName;
        public static string MyARDBPassword;

    }
}
