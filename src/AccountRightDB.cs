/*
 * Wraps the MYOB AccountRight SDK services that find company files, connect to one, read lists of
 * records from it and insert or update sales and purchase records. All connection state lives in
 * AccountRightDBGlobals: the API configuration, the OAuth key service, the company file, its
 * credentials and the fetched company details. GetCompanyFiles or DoCloudAuthorisation set up the
 * configuration first. CheckCompanyFileConnection then builds the credentials that every later
 * read and write passes. The list readers fetch data page by page with $top and $skip and raise
 * ReportProgress between pages, and a handler can cancel through the event arguments. Failures go
 * to one of four places, depending on the method: the general error event, a message box, the
 * error log, or the caller as an uncaught exception.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts; //  CompanyFile ...
using MYOB.AccountRight.SDK.Contracts.Version2; // PagedCollection
using MYOB.AccountRight.SDK.Contracts.Version2.Contact;
using MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger;
using MYOB.AccountRight.SDK.Contracts.Version2.Inventory;
using MYOB.AccountRight.SDK.Contracts.Version2.Sale;
using MYOB.AccountRight.SDK.Contracts.Version2.Purchase;
using MYOB.AccountRight.SDK.Services;
using MYOB.AccountRight.SDK.Services.Inventory;
using MYOB.AccountRight.SDK.Services.GeneralLedger;
using MYOB.AccountRight.SDK.Services.Contact;
using MYOB.AccountRight.SDK.Services.Sale;
using MYOB.AccountRight.SDK.Services.Purchase;
using MYOBApi.CSharp.Helpers;
using System.Net;
using EvnoTia.Common;

namespace EvnoTia.ARScan.Data.AccountRightDBLib
{
    /// <summary>
    /// The class has no fields of its own apart from the events; all SDK state sits in static
    /// members of AccountRightDBGlobals, reached through the type name, so every instance of this
    /// class shares the same configuration, OAuth key service, company file and credentials.
    /// </summary>
    public class AccountRightDB
    {

        /// <summary>
        /// The developer key and secret go into both cloud ApiConfiguration constructions, in
        /// CheckCompanyFileConnection and DoCloudAuthorisation; the local and network
        /// configurations built in GetCompanyFiles use only a URL.
        /// </summary>
        private const string DeveloperKey = "YOUR_DEVELOPER_KEY";
        private const string DeveloperSecret = "YOUR_DEVELOPER_SECRET";

        #region Callback Methods

        /// <summary>
        /// Progress for every long call goes through this one event; the event arguments carry a
        /// Cancel flag that a subscriber can set to stop the reader that raised it.
        /// </summary>
        public event BLProgressEventHandler ReportProgress;

        /// <summary>
        /// ReportProgress has no default empty handler, unlike the other events, so the null check
        /// keeps a raise with no subscribers from throwing.
        /// </summary>
        protected virtual void OnReportProgress(BLProgressEventArgs e)
        {
            if (ReportProgress != null) ReportProgress(e);
        }

        /// <summary>
        /// Builds the event arguments, raises them synchronously and reads Cancel afterwards, so
        /// the return value reflects whatever the subscribers set. The list readers stop and return
        /// null when this is true after a Started or Progress report; after their Completed report
        /// they return the list either way.
        /// </summary>
        public bool ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus status, string caption, string progressMessage, int max, int pos)
        {
            BLProgressEventArgs e1 = new BLProgressEventArgs(status, caption, progressMessage, max, pos);
            OnReportProgress(e1);
            return e1.Cancel;
        }

        /// <summary>
        /// Starts with an empty delegate, so it can be invoked without a null check even when
        /// nothing has subscribed.
        /// </summary>
        public event GeneralErrorEventHandlerAccountRightDB HandleAccountRightDBGeneralError = delegate(System.Exception e) { };

        /// <summary>
        /// Reports an error through progress and then through the general error event. The progress
        /// message is the inner exception's, or the exception's own when it has no inner one.
        /// </summary>
        void OnAccountRightDBGeneralError(System.Exception ex)
        {
            ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Error, "AccountRight Exception ...", (ex.InnerException ?? ex).Message, 1, 1);
            // Raised after the Error progress report, so progress listeners see the message before
            // error handlers run; the cancel flag from that report is not used here.
            HandleAccountRightDBGeneralError(ex);
        }

        /// <summary>
        /// Joins the four fields of an SDK Error detail into one line; if reading the detail throws
        /// for any reason, for example a null argument, the catch returns a prefixed message
        /// instead of passing the exception on.
        /// </summary>
        public string FormatApiCommunicationExceptionDetailAsString(Error TheErrorDetail)
        {
            try
            {
                return string.Format("  Additional Details: {0}   ErrorCode: {1}   Message: {2}   Name {3}", TheErrorDetail.AdditionalDetails, TheErrorDetail.ErrorCode, TheErrorDetail.Message, TheErrorDetail.Name);
            }
            catch(Exception ex)
            {
                return "Error in FormatApiCommunicationExceptionDetailAsString:  " + ex.Message;
            }
        }

        #endregion

        #region Access Methods

        /// <summary>
        /// Returns true only when the company details request succeeds. For a cloud file with no
        /// key service yet, it runs DoCloudAuthorisation first and stops with false if that fails.
        /// It then rebuilds the cloud configuration and the credentials and fetches the details
        /// into MyCompanyDetails. A failure of that request shows a message box; any earlier
        /// failure goes to the general error event.
        /// </summary>
        public bool CheckCompanyFileConnection()
        {
            try
            {
                // The location is worked out from the company file Uri. Only a cloud file needs
                // OAuth, and an existing MyOAuthKeyService is reused as is; token expiry is
                // checked only inside DoCloudAuthorisation.
                if (AccountRightDBUtils.GetLibraryLocationByUri(AccountRightDBGlobals.MyCompanyFile.Uri) == enumLibraryLocation.llCloud)
                {
                    if (AccountRightDBGlobals.MyOAuthKeyService == null)
                    {
                        if (DoCloudAuthorisation() == false) return false;
                    }
                }

                // Replaces whatever configuration GetCompanyFiles or DoCloudAuthorisation left in
                // the globals; every service created afterwards by the readers and writers reads
                // this instance.
                AccountRightDBGlobals.MyAPIConfiguration = new ApiConfiguration(
                  AccountRightDB.DeveloperKey,
                  AccountRightDB.DeveloperSecret,
                  AccountRightDBUtils.RedirectUrl,
                  "https://api.myob.com/accountright",
                  true);

                // The stored user name and password become the credentials object that every later
                // GetRange, Insert and Update call passes, so these globals must be set before
                // this method runs.
                AccountRightDBGlobals.MyCompanyFileCredentials = new CompanyFileCredentials(AccountRightDBGlobals.MyARDBUserName, AccountRightDBGlobals.MyARDBPassword);

                // Get Company Info ...
                ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Started, "Importing data from AccountRight ...", "Getting company details ...", 1, 0);
                // A separate try block so that a failure fetching the company details gets its own
                // message box and a false result, while failures in the setup above fall through
                // to the outer catch.
                try
                {
                    // The key service is passed as it stands in the globals; for a non-cloud file
                    // it holds only what an earlier cloud authorisation may have left there.
                    var companyService = new CompanyService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
                    AccountRightDBGlobals.MyCompanyDetails = companyService.Get(AccountRightDBGlobals.MyCompanyFile, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                    // On success the Completed report at position 1 of 1 closes the progress
                    // display that was opened by the Started report above.
                    ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Importing data from AccountRight ...", "Getting company details ...", 1, 1);
                    return true;
                }
                catch (Exception ex)
                {
                    // The failure path also reports Completed first, so the progress display
                    // closes before the modal message box appears.
                    ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Importing data from AccountRight ...", "Getting company details ...", 1, 1);
                    // InnerException?.Message yields null when there is no inner exception, and
                    // string concatenation treats that null as empty text.
                    MessageBox.Show("ARScan Error:\n\n" + ex.Message + "\n\n" + ex.InnerException?.Message + "\n\nTry reselecting the company file using the 'Open' button", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the details request, such as in the location lookup or
                // in building the configuration, and hands them to the progress report and the
                // general error event.
                OnAccountRightDBGeneralError(ex);
                return false;
            }
        }

        /// <summary>
        /// These events are created with empty delegates, so the callbacks and readers below can
        /// raise them without checking for subscribers.
        /// </summary>
        public event CompanyFilesReceivedEventHandler HandleCompanyFilesReceived = delegate(CompanyFile[] e) { };
        public event CompanyFilesErrorEventHandler HandleCompanyFilesError = delegate(string e) { };
        /// <summary>
        /// GetItems raises this once per page, passing that page's collection rather than the
        /// running total.
        /// </summary>
        public event ItemsReceivedEventHandler HandleItemsReceived = delegate(PagedCollection<Item> e) { };
        public event ItemsErrorEventHandler HandleItemsError = delegate(string e) { };

        /// <summary>
        /// Passed to CompanyFileService.GetRange as its error callback; it reports an Error
        /// progress step, then hands only the message text to HandleCompanyFilesError.
        /// </summary>
        private void OnGetCompanyFilesError(Uri uri, Exception ex)
        {
            ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Error, "Get Company Files Error", ex.Message, 1, 1);
            HandleCompanyFilesError(ex.Message);
        }

        /// <summary>
        /// Passed to CompanyFileService.GetRange as its completion callback. The true result of
        /// GetCompanyFiles only means no exception was thrown while calling GetRange; the file list
        /// itself reaches the caller through this callback and HandleCompanyFilesReceived.
        /// </summary>
        private void OnGetCompanyFilesComplete(HttpStatusCode statusCode, CompanyFile[] companyFiles)
        {
            ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Getting Company Files", "Completed Ok", 1, 1);
            HandleCompanyFilesReceived(companyFiles);
        }

        /// <summary>
        /// Always builds a fresh cloud configuration and a new OAuthKeyService and stores both in
        /// the globals, replacing any previous ones. It asks for an authorisation code and swaps it
        /// for tokens only when the new key service holds no response or an expired one. It returns
        /// false on an empty code or on any exception.
        /// </summary>
        public bool DoCloudAuthorisation()
        {
            try
            {
                AccountRightDBGlobals.MyAPIConfiguration = new ApiConfiguration(
                DeveloperKey,
                DeveloperSecret,
                AccountRightDBUtils.RedirectUrl,
                "https://api.myob.com/accountright",
                true);
                // The key service is stored before the token exchange, so MyOAuthKeyService is
                // non-null after this line even when authorisation later fails.
                AccountRightDBGlobals.MyOAuthKeyService = new OAuthKeyService();
                OAuthService oAuthService = new OAuthService(AccountRightDBGlobals.MyAPIConfiguration);

                if ((AccountRightDBGlobals.MyOAuthKeyService.OAuthResponse == null) ||
                     (AccountRightDBGlobals.MyOAuthKeyService.OAuthResponse.HasExpired))
                {
                    // An empty string from OAuthLogin.GetAuthorizationCode ends authorisation with
                    // false before any token request is made; otherwise that string is passed to
                    // GetTokens below.
                    string oauthRequestUrl = OAuthLogin.GetAuthorizationCode(AccountRightDBGlobals.MyAPIConfiguration);
                    if (oauthRequestUrl.Length == 0) return false;
                    // The token response is stored on the shared key service, and every service
                    // built later with MyOAuthKeyService uses it.
                    AccountRightDBGlobals.MyOAuthKeyService.OAuthResponse = oAuthService.GetTokens(oauthRequestUrl);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure in building the configuration, getting the code or exchanging it is
                // shown to the user, and the method returns false.
                MessageBox.Show("ARScan. Error in Cloud Authorisation:\n\n" + ex.Message + "\n\n" + ex.InnerException?.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return false;
            }
        }

        public bool GetCompanyFiles(enumLibraryLocation LibraryLocation, string NetworkComputerName)
        {
            try
            {
                // Cloud authorisation runs before the Started progress report, so a failed sign-in
                // returns false without opening the progress display.
                if (LibraryLocation == enumLibraryLocation.llCloud)
                    if (DoCloudAuthorisation() == false) return false;

                // The cancel result of this Started report is not checked, so the request below is
                // always made.
                ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Started, "Getting company files from AccountRight ...","",1,0);
                   
                if (LibraryLocation == enumLibraryLocation.llCloud) 
                {
                    var companyFileService = new CompanyFileService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
                    companyFileService.GetRange(OnGetCompanyFilesComplete, OnGetCompanyFilesError);
                }
                else if (LibraryLocation == enumLibraryLocation.llLocal) 
                {
                    // The local and network branches replace MyAPIConfiguration with a URL-only
                    // configuration and build CompanyFileService without a key service.
                    AccountRightDBGlobals.MyAPIConfiguration = new ApiConfiguration(AccountRightDBUtils.LocalApiUrl);
                    var companyFileService = new CompanyFileService(AccountRightDBGlobals.MyAPIConfiguration);
                    companyFileService.GetRange(OnGetCompanyFilesComplete, OnGetCompanyFilesError);
                }
                else if (LibraryLocation == enumLibraryLocation.llNetwork) 
                {
                    AccountRightDBGlobals.MyAPIConfiguration = new ApiConfiguration("http://" + NetworkComputerName + ":8080/accountright");
                    var companyFileService = new CompanyFileService(AccountRightDBGlobals.MyAPIConfiguration);
                    companyFileService.GetRange(OnGetCompanyFilesComplete, OnGetCompanyFilesError);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Failures here show only the bare exception message and return false; the error
                // event and the progress display are not used.
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Makes the same company details request as CheckCompanyFileConnection, but throws the
        /// result away: true only means the request did not throw. It does not rebuild the
        /// configuration or credentials or update MyCompanyDetails, so it relies on those globals
        /// having been set earlier.
        /// </summary>
        public bool GetCompanyDetails()
        {
            try
            {
                var companyService=new CompanyService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
                companyService.Get(AccountRightDBGlobals.MyCompanyFile, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                    return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("ARScan. Error:\n\n" + ex.Message + "\n\n" + ex.InnerException?.Message + "\n\nTry reselecting the company file using the 'Open' button", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return false;
            }
        }

        /// <summary>
        /// Reads all active items in pages of 1000 and gathers them into one list. It returns null
        /// when a progress subscriber cancels, an empty list when the server gives no count, and
        /// otherwise the full list. There is no try block, so SDK exceptions reach the caller. The
        /// other list readers follow this same pattern with their own page sizes and filters.
        /// </summary>
        public List<MYOB.AccountRight.SDK.Contracts.Version2.Inventory.Item> GetItems()
        {
            List<MYOB.AccountRight.SDK.Contracts.Version2.Inventory.Item> retval = new List<Item>();
            int lTotalPages;
            ItemService itemService = new ItemService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
            const int pageSize = 1000;
            // Cancelling at the Started report returns null rather than an empty list, so callers
            // can tell a cancelled read from one that found no data.
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Started, "Getting items from AccountRight ...","", 1, 0)) return null;
            // Page one skips 0 records; the same filter text is rebuilt for every later page, so
            // the total count and the skip offsets describe the same set of records.
            string uriFilter = string.Format("?$filter=IsActive eq true&$top={0}&$skip={1}", pageSize, 0);
            PagedCollection<Item> items = itemService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
            // Calculate the total pages
            if (items.Count == null) return retval;
            // Rounds the total up to whole pages. For example, a count of 2500 gives 2500/1000 =
            // 2.5, rounded up to 3 pages; a count of 0 gives 0 pages, so the loop is skipped and
            // an empty list is returned after the reports.
            lTotalPages = (int)Math.Ceiling(items.Count.Value / (double)pageSize);
            foreach (var oItem in items.Items) retval.Add(oItem);
            HandleItemsReceived(items);
            // Progress position counts completed pages: 1 after the first page, then page inside
            // the loop.
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting items from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages,1), lTotalPages, 1))
                return null;
            // Loop through the pages
            for (int page = 2; page <= lTotalPages; page++)
            {
                // Page n skips 1000*(n-1) records; with 3 pages the requests skip 0, 1000 and
                // 2000.
                uriFilter = string.Format("?$filter=IsActive eq true&$top={0}&$skip={1}", pageSize, pageSize*(page-1));
                items = itemService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                foreach (var oItem in items.Items) retval.Add(oItem);
                // Subscribers get each page as it arrives, before the progress report that may
                // cancel the read.
                HandleItemsReceived(items);
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting items from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, page), lTotalPages, page))
                    return null;
            }
            // Both branches return the list, so a cancel set during the Completed report does not
            // change the result.
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Getting items from AccountRight ...", retval.Count + " Items read ok. ", lTotalPages, lTotalPages))
                return retval;
            else return retval;
        }

        /// <summary>
        /// Reads every active account in pages of 500. The null and cancel rules are the same as
        /// GetItems.
        /// </summary>
        public List<MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger.Account> GetAccounts()
        {
            List<MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger.Account> retval = new List<Account>();
            int lTotalPages;
            AccountService accountService = new AccountService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
            const int pageSize = 500;
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Started, "Getting accounts from AccountRight ...","", 1, 0)) return null;
            string uriFilter = string.Format("?$filter=IsActive eq true&$top={0}&$skip={1}", pageSize, 0);
            PagedCollection<Account> accounts = accountService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
            // Calculate the total pages
            if (accounts.Count == null) return retval;
            // With pages of 500, a count of 1200 gives 1200/500 = 2.4, rounded up to 3 pages,
            // which skip 0, 500 and 1000.
            lTotalPages = (int)Math.Ceiling(accounts.Count.Value / (double)pageSize);
            foreach (var oItem in accounts.Items) retval.Add(oItem);
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting accounts from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages,1), lTotalPages, 1))
                return null;
            // Loop through the pages
            for (int page = 2; page <= lTotalPages; page++)
            {
                uriFilter = string.Format("?$filter=IsActive eq true&$top={0}&$skip={1}", pageSize, pageSize * (page-1));
                accounts = accountService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                foreach (var oItem in accounts.Items) retval.Add(oItem);
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting accounts from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, page), lTotalPages, page))
                    return null;
            }
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Getting accounts from AccountRight ...", retval.Count + " Accounts read ok. ", lTotalPages, lTotalPages))
                return retval;
            else return retval;
        }

        /// <summary>
        /// Passes false, so header jobs are included along with the others.
        /// </summary>
        public List<MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger.Job> GetJobs()
        {
            return GetJobs(false);
        }

        /// <summary>
        /// NotIsHeader set to true adds "IsHeader eq false" to the active-only filter, which drops
        /// header jobs. The choice is applied to page one and to every later page, so the count
        /// used for the page total and the records skipped come from the same filtered set. Cancel,
        /// null-count and exception rules match GetItems.
        /// </summary>
        public List<MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger.Job> GetJobs(bool NotIsHeader)
        {
            List<MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger.Job> retval = new List<MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger.Job>();
            int lTotalPages;
            JobService jobService = new JobService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
            const int pageSize = 500;
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Started, "Getting jobs from AccountRight ...","", 1, 0)) return null;
            string uriFilter;
            if (!NotIsHeader)
                uriFilter = string.Format("?$filter=IsActive eq true&$top={0}&$skip={1}", pageSize, 0);
            else uriFilter = string.Format("?$filter=IsActive eq true and IsHeader eq false&$top={0}&$skip={1}", pageSize, 0);
            PagedCollection<MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger.Job> jobs = jobService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
            // Calculate the total pages
            if (jobs.Count == null) return retval;
            foreach (var oItem in jobs.Items) retval.Add(oItem);
            // Here the first page is added before the total is worked out; the order makes no
            // difference to the result.
            lTotalPages = (int)Math.Ceiling(jobs.Count.Value / (double)pageSize);
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting jobs from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages,1), lTotalPages, 1))
                return null;
            // Loop through the pages
            for (int page = 2; page <= lTotalPages; page++)
            {
                // The filter is rebuilt from the same flag for each page; using different filters
                // across pages would make the skip offsets point into a different set of records
                // than the one counted.
                if (!NotIsHeader)
                    uriFilter = string.Format("?$filter=IsActive eq true&$top={0}&$skip={1}", pageSize, pageSize * (page-1));
                else uriFilter = string.Format("?$filter=IsActive eq true and IsHeader eq false&$top={0}&$skip={1}", pageSize, pageSize * (page-1));
                jobs = jobService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                foreach (var oItem in jobs.Items) retval.Add(oItem);
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting jobs from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, page), lTotalPages, page))
                    return null;
            }
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Getting jobs from AccountRight ...", retval.Count + " Jobs read ok. ", lTotalPages, lTotalPages))
                return retval;
            else return retval;
        }

        /// <summary>
        /// Reads all active customers in pages of 500, with the same cancel, null-count and
        /// exception rules as GetItems.
        /// </summary>
        public List<MYOB.AccountRight.SDK.Contracts.Version2.Contact.Customer> GetCustomers()
        {
            List<MYOB.AccountRight.SDK.Contracts.Version2.Contact.Customer> retval = new List<Customer>();
            int lTotalPages;
            CustomerService customerService = new CustomerService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
            const int pageSize = 500;
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Started, "Getting customers from AccountRight ...","", 1, 0)) return null;
            string uriFilter = string.Format("?$filter=IsActive eq true&$top={0}&$skip={1}", pageSize, 0);
            PagedCollection<MYOB.AccountRight.SDK.Contracts.Version2.Contact.Customer> customers = customerService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
            // Calculate the total pages
            if (customers.Count == null) return retval;
            foreach (var oItem in customers.Items) retval.Add(oItem);
            // A count of exactly 500 gives 500/500 = 1 page, so only the first request is made and
            // the loop does not run.
            lTotalPages = (int)Math.Ceiling(customers.Count.Value / (double)pageSize);
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting customers from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages,1), lTotalPages, 1))
                return null;
            // Loop through the pages
            for (int page = 2; page <= lTotalPages; page++)
            {
                uriFilter = string.Format("?$filter=IsActive eq true&$top={0}&$skip={1}", pageSize, pageSize * (page-1));
                customers = customerService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                foreach (var oItem in customers.Items) retval.Add(oItem);
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting customers from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, page), lTotalPages, page))
                    return null;
            }
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Getting customers from AccountRight ...", retval.Count + " Customers read ok. ", lTotalPages, lTotalPages))
                return retval;
            else return retval;
        }

        /// <summary>
        /// Reads every price matrix record in pages of 500. The query carries only paging, with no
        /// activity filter. Cancel, null-count and exception rules match GetItems.
        /// </summary>
        public List<MYOB.AccountRight.SDK.Contracts.Version2.Inventory.ItemPriceMatrix> GetItemPriceMatrix()
        {
            List<MYOB.AccountRight.SDK.Contracts.Version2.Inventory.ItemPriceMatrix> retval = new List<ItemPriceMatrix>();
            int lTotalPages;
            ItemPriceMatrixService itemPriceMatrixService = new ItemPriceMatrixService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
            const int pageSize = 500;
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Started, "Getting item price matrix from AccountRight ...","", 1, 0)) return null;
            // This query string has no leading question mark and no $filter, unlike the item,
            // account, job and customer queries.
            string uriFilter = string.Format("$top={0}&$skip={1}", pageSize, 0);
            PagedCollection<ItemPriceMatrix> itemPriceMatrices = itemPriceMatrixService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
            // Calculate the total pages
            if (itemPriceMatrices.Count == null) return retval;
            foreach (var oItem in itemPriceMatrices.Items) retval.Add(oItem);
            lTotalPages = (int)Math.Ceiling(itemPriceMatrices.Count.Value / (double)pageSize);
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting item price matrix from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages,1), lTotalPages, 1))
                return null;
            // Loop through the pages
            for (int page = 2; page <= lTotalPages; page++)
            {
                uriFilter = string.Format("$top={0}&$skip={1}", pageSize, pageSize * (page-1));
                itemPriceMatrices = itemPriceMatrixService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                foreach (var oItem in itemPriceMatrices.Items) retval.Add(oItem);
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting item price matrix from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, page), lTotalPages, page))
                    return null;
            }
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Getting item price matrix from AccountRight ...", retval.Count + " ItemPriceMatrix read ok. ", lTotalPages, lTotalPages))
                return retval;
            else return retval;
        }
        
        /// <summary>
        /// Reads every tax code in pages of 500 with a paging-only query. Cancel, null-count and
        /// exception rules match GetItems.
        /// </summary>
        public List<MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger.TaxCode> GetTaxCodes()
        {
            List<MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger.TaxCode> retval = new List<TaxCode>();
            int lTotalPages;
            TaxCodeService taxCodeService = new TaxCodeService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
            const int pageSize = 500;
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Started, "Getting tax codes from AccountRight ...","", 1, 0)) return null;
            string uriFilter = string.Format("$top={0}&$skip={1}", pageSize, 0);
            PagedCollection<TaxCode> taxCodes = taxCodeService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
            // Calculate the total pages
            if (taxCodes.Count == null) return retval;
            foreach (var oItem in taxCodes.Items) retval.Add(oItem);
            // For example, 30 tax codes give 30/500 = 0.06, rounded up to 1 page.
            lTotalPages = (int)Math.Ceiling(taxCodes.Count.Value / (double)pageSize);
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting tax codes from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, 1), lTotalPages, 1))
                return null;
            // Loop through the pages
            for (int page = 2; page <= lTotalPages; page++)
            {
                uriFilter = string.Format("$top={0}&$skip={1}", pageSize, pageSize * (page-1));
                taxCodes = taxCodeService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                foreach (var oItem in taxCodes.Items) retval.Add(oItem);
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting tax codes from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, page), lTotalPages, page))
                    return null;
            }
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Getting tax codes from AccountRight ...", retval.Count + " TaxCode read ok. ", lTotalPages, lTotalPages))
                return retval;
            else return retval;
        }

        /// <summary>
        /// Reads all active employees in pages of 500. Unlike GetItems, the page requests sit
        /// inside a try block. A failure part way through logs the error and returns the records
        /// gathered so far, which may be a partial list. The service construction and the Started
        /// report come before the try, so failures there still reach the caller.
        /// </summary>
        public List<Employee> GetEmployees()
        {
            List<Employee> retval = new List<Employee>();
            int lTotalPages;
            EmployeeService employeeService = new  EmployeeService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
            const int pageSize = 500;
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Started, "Getting employees from AccountRight ...", "", 1, 0)) return null;
            string uriFilter = string.Format("?$filter=IsActive eq true&$top={0}&$skip={1}", pageSize, 0);
            try
            {
                // Everything from the first request onwards is covered by the catch below,
                // including the page loop.
                PagedCollection<Employee> employees = employeeService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                // Calculate the total pages
                if (employees.Count == null) return retval;
                foreach (var oItem in employees.Items) retval.Add(oItem);
                lTotalPages = (int)Math.Ceiling(employees.Count.Value / (double)pageSize);
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting employees from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, 1), lTotalPages, 1))
                    return null;
                // Loop through the pages
                for (int page = 2; page <= lTotalPages; page++)
                {
                    uriFilter = string.Format("?$filter=IsActive eq true&$top={0}&$skip={1}", pageSize, pageSize * (page - 1));
                    employees = employeeService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                    foreach (var oItem in employees.Items) retval.Add(oItem);
                    if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting employees from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, page), lTotalPages, page))
                        return null;
                }
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Getting employees from AccountRight ...", retval.Count + " Employees read ok. ", lTotalPages, lTotalPages))
                    return retval;
                else return retval;
            }
            catch(Exception ex)
            {
                // Logs the message and any inner message, then falls through to return whatever
                // pages were read before the failure.
                AccountRightDBErrorLog.LogError("Error in GetEmployees: " + ex.Message + "  " + ex.InnerException?.Message);
            }
            return retval;
        }

        /// <summary>
        /// Reads all active suppliers in pages of 500. It follows the GetEmployees rules: null on
        /// cancel, an empty list on a null count, and a logged error with the records read so far
        /// when a request fails inside the try.
        /// </summary>
        public List<Supplier> GetSuppliers()
        {
            List<Supplier> retval = new List<Supplier>();
            int lTotalPages;
            SupplierService supplierService = new  SupplierService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
            const int pageSize = 500;
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Started, "Getting suppliers from AccountRight ...", "", 1, 0)) return null;
            string uriFilter = string.Format("?$filter=IsActive eq true&$top={0}&$skip={1}", pageSize, 0);
            try
            {
                PagedCollection<Supplier> suppliers = supplierService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                // Calculate the total pages
                if (suppliers.Count == null) return retval;
                foreach (var oItem in suppliers.Items) retval.Add(oItem);
                lTotalPages = (int)Math.Ceiling(suppliers.Count.Value / (double)pageSize);
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting suppliers from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, 1), lTotalPages, 1))
                    return null;
                // Loop through the pages
                for (int page = 2; page <= lTotalPages; page++)
                {
                    uriFilter = string.Format("?$filter=IsActive eq true&$top={0}&$skip={1}", pageSize, pageSize * (page - 1));
                    suppliers = supplierService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                    foreach (var oItem in suppliers.Items) retval.Add(oItem);
                    if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting suppliers from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, page), lTotalPages, page))
                        return null;
                }
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Getting suppliers from AccountRight ...", retval.Count + " Suppliers read ok. ", lTotalPages, lTotalPages))
                    return retval;
                else return retval;
            }
            catch(Exception ex)
            {
                AccountRightDBErrorLog.LogError("Error in GetSuppliers: " + ex.Message + "  " + ex.InnerException?.Message);
            }
            return retval;
        }

        /// <summary>
        /// Builds a fixed list of 11 payment method names without calling the server. Each call
        /// gives every name a new random Guid, so the UIDs differ from one call to the next.
        /// Callers can match these entries across calls only by name.
        /// </summary>
        public List<ARScanPaymentMethod> GetPaymentMethods()
        {
            List<string> names = new List<string>();
            names.Add("American Express");
            names.Add("Bank Card");
            names.Add("Barter Card");
            names.Add("Cash");
            names.Add("Cheque");
            names.Add("Diners Club");
            names.Add("EFTPOS");
            names.Add("MasterCard");
            names.Add("Money Order");
            names.Add("Other");
            names.Add("Visa");
            List<ARScanPaymentMethod> retval = new List<ARScanPaymentMethod>();
            foreach (string sName in names)
            {
                ARScanPaymentMethod oARScanPaymentMethod = new ARScanPaymentMethod();
                // Guid.NewGuid is random, so the same name, for example "Cash", gets a different
                // UID each time this method runs.
                oARScanPaymentMethod.UID = Guid.NewGuid();
                oARScanPaymentMethod.Name = sName;
                retval.Add(oARScanPaymentMethod);
            }
            return retval;
        }

        /// <summary>
        /// Reads every linked account in pages of 500 with a paging-only query. Cancel, null-count
        /// and exception rules match GetItems.
        /// </summary>
        public List<LinkedAccount> GetLinkedAccounts()
        {
            List<LinkedAccount> retval = new List<LinkedAccount>();
            int lTotalPages;
            LinkedAccountService linkedAccountService = new  LinkedAccountService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
            const int pageSize = 500;
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Started, "Getting linked accounts from AccountRight ...","", 1, 0)) return null;
            string uriFilter = string.Format("$top={0}&$skip={1}", pageSize, 0);
            PagedCollection<LinkedAccount> linkedAccounts = linkedAccountService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
            // Calculate the total pages
            if (linkedAccounts.Count == null) return retval;
            foreach (var oItem in linkedAccounts.Items) retval.Add(oItem);
            lTotalPages = (int)Math.Ceiling(linkedAccounts.Count.Value / (double)pageSize);
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting linked accounts from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages,1), lTotalPages, 1))
                return null;
            // Loop through the pages
            for (int page = 2; page <= lTotalPages; page++)
            {
                uriFilter = string.Format("$top={0}&$skip={1}", pageSize, pageSize * (page-1));
                linkedAccounts = linkedAccountService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                foreach (var oItem in linkedAccounts.Items) retval.Add(oItem);
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting linked accounts from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, page), lTotalPages, page))
                    return null;
            }
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Getting linked accounts from AccountRight ...", retval.Count + " LinkedAccount read ok. ", lTotalPages, lTotalPages))
                return retval;
            else return retval;
        }

        /// <summary>
        /// Queries linked accounts whose Description equals the argument and returns the first
        /// match as a LinkedAccount object, or null. The query has no paging, so it gets only the
        /// server's first page of results. There is no try block, so SDK exceptions reach the
        /// caller.
        /// </summary>
        public LinkedAccount GetLinkedAccountNameByDescription(string LinkedAccountDesc)
        {
            LinkedAccountService linkedAccountService = new LinkedAccountService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
            // Single quotes are doubled for the OData string literal, so "Owner's Equity" becomes
            // 'Owner''s Equity'. A null argument is turned into an empty string before escaping.
            string uriFilter = string.Format("$filter=Description eq '{0}'", (LinkedAccountDesc ?? "").Replace("'", "''"));
            PagedCollection<LinkedAccount> linkedAccounts = linkedAccountService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
            // A null count or an empty page yields null.
            if (linkedAccounts.Count == null) return null;
            return linkedAccounts.Items.FirstOrDefault();
        }
        
        /// <summary>
        /// Returns true when Insert completes without an exception; the value Insert returns is not
        /// used. Both catch blocks send the exception to the general error event and return false.
        /// </summary>
        public bool DoInventoryAdjustment(InventoryAdjustment inventoryAdjustment)
        {
            try
            {
                new InventoryAdjustmentService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService).
                    Insert(AccountRightDBGlobals.MyCompanyFile, inventoryAdjustment, AccountRightDBGlobals.MyCompanyFileCredentials);
                return true;
            }
            catch (ApiCommunicationException ex)
            {
                OnAccountRightDBGeneralError(ex);
                return false;
            }
            catch (Exception ex)
            {
                OnAccountRightDBGeneralError(ex);
                return false;
            }
        }

       
       /// <summary>
       /// Inserts the invoice and reads the new record's UID from the last path segment of the
       /// returned location. A failed insert, an unparsable location or a last segment that is not
       /// a Guid sends the exception to the general error event. In those cases it returns false
       /// with NewItemInvoiceUID left as Guid.Empty.
       /// </summary>
       public bool CreateItemInvoice(ItemInvoice itemInvoice, out Guid NewItemInvoiceUID)
       {
           // An out parameter must be assigned on every path, so it is set to Guid.Empty before
           // the try and holds that value whenever false is returned.
           NewItemInvoiceUID = Guid.Empty;
            try
            {
                Uri oResponseInvoiceUri = new Uri(new ItemInvoiceService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService).
                    Insert(AccountRightDBGlobals.MyCompanyFile, itemInvoice, AccountRightDBGlobals.MyCompanyFileCredentials));
                // Uri.Segments keeps a trailing slash on every segment except the last. For a
                // location ending in ".../Sale/Invoice/Item/<uid>", the last segment is the bare
                // UID text, which the Guid constructor parses; a location ending in a slash would
                // make that parse throw.
                NewItemInvoiceUID = new Guid(oResponseInvoiceUri.Segments[oResponseInvoiceUri.Segments.Length - 1]);
                return true;
            }
            catch (ApiCommunicationException ex)
            {
                OnAccountRightDBGeneralError(ex);
                return false;
            }
            catch (Exception ex)
            {
                OnAccountRightDBGeneralError(ex);
                return false;
            }
        }

        /// <summary>
        /// Inserts the order the same way as CreateItemInvoice: the UID comes from the last segment
        /// of the returned location, and any failure gives false, Guid.Empty and a general error
        /// event.
        /// </summary>
        public bool CreateItemOrder(ItemOrder itemOrder, out Guid NewItemOrderUID)
        {
            NewItemOrderUID = Guid.Empty;
            try
            {
                Uri oResponseOrderUri = new Uri(new ItemOrderService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService).
                    Insert(AccountRightDBGlobals.MyCompanyFile, itemOrder, AccountRightDBGlobals.MyCompanyFileCredentials));
                NewItemOrderUID = new Guid(oResponseOrderUri.Segments[oResponseOrderUri.Segments.Length - 1]);
                return true;
            }
            catch (ApiCommunicationException ex)
            {
                OnAccountRightDBGeneralError(ex);
                return false;
            }
            catch (Exception ex)
            {
                OnAccountRightDBGeneralError(ex);
                return false;
            }
        }

        /// <summary>
        /// Inserts the customer payment and returns its UID from the last segment of the returned
        /// location. The failure rules match CreateItemInvoice.
        /// </summary>
        public bool CreateCustomerPayment(CustomerPayment customerPayment, out Guid NewCustomerPaymentUID)
        {
            NewCustomerPaymentUID = Guid.Empty;
            try
            {
                Uri oResponseCustomerPaymentUri = new Uri(new CustomerPaymentService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService).
                    Insert(AccountRightDBGlobals.MyCompanyFile, customerPayment, AccountRightDBGlobals.MyCompanyFileCredentials));
                NewCustomerPaymentUID = new Guid(oResponseCustomerPaymentUri.Segments[oResponseCustomerPaymentUri.Segments.Length - 1]);
                return true;
            }
            catch (ApiCommunicationException ex)
            {
                OnAccountRightDBGeneralError(ex);
                return false;
            }
            catch (Exception ex)
            {
                OnAccountRightDBGeneralError(ex);
                return false;
            }
        }

        /// <summary>
        /// True when the server counts an item invoice with that number; a null or zero count is read
        /// as not existing.
        /// </summary>
        public bool ItemInvoiceExistsByInvoiceNumber(string InvoiceNumber)
        {
            ItemInvoiceService itemInvoiceService = new ItemInvoiceService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
            // The invoice number is quoted for OData with single quotes doubled, and a null number
            // becomes an empty string. There is no try block, so a failed request reaches the
            // caller.
            string uriFilter = string.Format("$filter=Number eq '{0}'", (InvoiceNumber ?? "").Replace("'", "''"));
            PagedCollection<ItemInvoice> itemInvoices = itemInvoiceService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
            if ((itemInvoices.Count ?? 0) == 0) return false;
            else return true;
        }

        /// <summary>
        /// Reads every purchase order in pages of 500 with a paging-only query. It follows the
        /// GetEmployees rules: null on cancel, an empty list on a null count, and a logged error
        /// with the records read so far on failure.
        /// </summary>
        public List<PurchaseOrder> GetPurchaseOrders()
        {
            List<PurchaseOrder> retval = new List<PurchaseOrder>();
            int lTotalPages;
            PurchaseOrderService purchaseOrderService = new PurchaseOrderService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
            const int pageSize = 500;
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Started, "Getting purchase orders from AccountRight ...","", 1, 0)) return null;
            string uriFilter = string.Format("$top={0}&$skip={1}", pageSize, 0);
            try
            {
                PagedCollection<PurchaseOrder> orders = purchaseOrderService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                // Calculate the total pages
                if (orders.Count == null) return retval;
                foreach (var oItem in orders.Items) retval.Add(oItem);
                lTotalPages = (int)Math.Ceiling(orders.Count.Value / (double)pageSize);
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting purchase orders from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, 1), lTotalPages, 1))
                    return null;
                // Loop through the pages
                for (int page = 2; page <= lTotalPages; page++)
                {
                    uriFilter = string.Format("$top={0}&$skip={1}", pageSize, pageSize * (page - 1));
                    orders = purchaseOrderService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                    foreach (var oItem in orders.Items) retval.Add(oItem);
                    if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting purchase orders from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, page), lTotalPages, page))
                        return null;
                }
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Getting purchase orders from AccountRight ...", retval.Count + " bills read ok. ", lTotalPages, lTotalPages))
                    return retval;
                else return retval;
            }
            catch(Exception ex)
            {
                AccountRightDBErrorLog.LogError("Error in GetPurchaseOrders: " + ex.Message + "  " + ex.InnerException?.Message);
            }
            return retval;
        }

        /// <summary>
        /// Reads every bill in pages of 500 with a paging-only query, using the same cancel,
        /// null-count and logging rules as GetPurchaseOrders.
        /// </summary>
        public List<Bill> GetPurchaseBills()
        {
            List<Bill> retval = new List<Bill>();
            int lTotalPages;
            BillService billService = new BillService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
            const int pageSize = 500;
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Started, "Getting bills from AccountRight ...","", 1, 0)) return null;
            string uriFilter = string.Format("$top={0}&$skip={1}", pageSize, 0);
            try
            {
                PagedCollection<Bill> bills = billService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                // Calculate the total pages
                if (bills.Count == null) return retval;
                foreach (var oItem in bills.Items) retval.Add(oItem);
                lTotalPages = (int)Math.Ceiling(bills.Count.Value / (double)pageSize);
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting bills from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, 1), lTotalPages, 1))
                    return null;
                // Loop through the pages
                for (int page = 2; page <= lTotalPages; page++)
                {
                    uriFilter = string.Format("$top={0}&$skip={1}", pageSize, pageSize * (page - 1));
                    bills = billService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                    foreach (var oItem in bills.Items) retval.Add(oItem);
                    if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting bills from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, page), lTotalPages, page))
                        return null;
                }
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Getting bills from AccountRight ...", retval.Count + " bills read ok. ", lTotalPages, lTotalPages))
                    return retval;
                else return retval;
            }
            catch(Exception ex)
            {
                AccountRightDBErrorLog.LogError("Error in GetPurchaseBills: " + ex.Message + "  " + ex.InnerException?.Message);
            }
            return retval;
        }

        /// <summary>
        /// Reads item purchase orders that match a caller-supplied query fragment, in pages of 500.
        /// The fragment is put in front of the paging terms, joined by "&amp;". For example,
        /// "$filter=Status eq 'Open'" becomes "$filter=Status eq 'Open'&amp;$top=500&amp;$skip=0".
        /// The fragment is used as given, without escaping. Cancel, null-count and logging rules
        /// match GetPurchaseOrders.
        /// </summary>
        public List<ItemPurchaseOrder> GetItemPurchaseOrders(string FilterString)
        {
            List<ItemPurchaseOrder> retval = new List<ItemPurchaseOrder>();
            int lTotalPages;
            ItemPurchaseOrderService itemPurchaseOrderService = new ItemPurchaseOrderService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
            const int pageSize = 500;
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Started, "Getting orders from AccountRight ...","", 1, 0)) return null;
            string uriFilter = string.Format("$top={0}&$skip={1}", pageSize, 0);
            // The same fragment is prepended for every page, so each page is taken from the same
            // filtered set that the count describes.
            uriFilter = string.Format("{0}&{1}", FilterString, uriFilter);
            try
            {
                PagedCollection<ItemPurchaseOrder> orders = itemPurchaseOrderService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                // Calculate the total pages
                if (orders.Count == null) return retval;
                foreach (var oItem in orders.Items) retval.Add(oItem);
                lTotalPages = (int)Math.Ceiling(orders.Count.Value / (double)pageSize);
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting orders from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, 1), lTotalPages, 1))
                    return null;
                // Loop through the pages
                for (int page = 2; page <= lTotalPages; page++)
                {
                    uriFilter = string.Format("$top={0}&$skip={1}", pageSize, pageSize * (page - 1));
                    uriFilter = string.Format("{0}&{1}", FilterString, uriFilter);
                    orders = itemPurchaseOrderService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                    foreach (var oItem in orders.Items) retval.Add(oItem);
                    if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting orders from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, page), lTotalPages, page))
                        return null;
                }
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Getting orders from AccountRight ...", retval.Count + " orders read ok. ", lTotalPages, lTotalPages))
                    return retval;
                else return retval;
            }
            catch(Exception ex)
            {
                AccountRightDBErrorLog.LogError("Error in GetItemPurchaseOrders: " + ex.Message + "  " + ex.InnerException?.Message);
            }
            return retval;
        }

        /// <summary>
        /// Sends the update and returns true only when the UID in the last segment of the returned
        /// location equals the order's own UID. A different UID returns false without raising any
        /// error event. Exceptions, including a last segment that does not parse as a Guid, go to
        /// the general error event and return false.
        /// </summary>
        public bool UpdateItemPurchaseOrder(ItemPurchaseOrder itemPurchaseOrder)
        {
            try
            {
                Uri uri = new Uri(new ItemPurchaseOrderService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService).
                            Update(AccountRightDBGlobals.MyCompanyFile, itemPurchaseOrder, AccountRightDBGlobals.MyCompanyFileCredentials));
                Guid guid = new Guid(uri.Segments[uri.Segments.Length - 1]);
                if (guid == itemPurchaseOrder.UID) return true;
                else return false;
            }
            catch (ApiCommunicationException ex)
            {
                OnAccountRightDBGeneralError(ex);
                return false;
            }
            catch (Exception ex)
            {
                OnAccountRightDBGeneralError(ex);
                return false;
            }
        }


        /// <summary>
        /// Reads item bills that match a caller-supplied query fragment, which is put in front of
        /// the paging terms as in GetItemPurchaseOrders. It pages by 500 with the same cancel,
        /// null-count and logging rules.
        /// </summary>
        public List<ItemBill> GetItemBills(string FilterString)
        {
            List<ItemBill> retval = new List<ItemBill>();
            int lTotalPages;
            ItemBillService itemBillService = new ItemBillService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
            const int pageSize = 500;
            if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Started, "Getting bills from AccountRight ...","", 1, 0)) return null;
            string uriFilter = string.Format("$top={0}&$skip={1}", pageSize, 0);
            uriFilter = string.Format("{0}&{1}", FilterString, uriFilter);
            try
            {
                PagedCollection<ItemBill> bills = itemBillService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                // Calculate the total pages
                if (bills.Count == null) return retval;
                foreach (var oItem in bills.Items) retval.Add(oItem);
                lTotalPages = (int)Math.Ceiling(bills.Count.Value / (double)pageSize);
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting bills from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, 1), lTotalPages, 1))
                    return null;
                // Loop through the pages
                for (int page = 2; page <= lTotalPages; page++)
                {
                    uriFilter = string.Format("$top={0}&$skip={1}", pageSize, pageSize * (page - 1));
                    // Rebuilding the full query for each page keeps the caller's filter on every
                    // request, not just the first.
                    uriFilter = string.Format("{0}&{1}", FilterString, uriFilter);
                    bills = itemBillService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                    foreach (var oItem in bills.Items) retval.Add(oItem);
                    if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting bills from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, page), lTotalPages, page))
                        return null;
                }
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Getting bills from AccountRight ...", retval.Count + " orders read ok. ", lTotalPages, lTotalPages))
                    return retval;
                else return retval;
            }
            catch(Exception ex)
            {
                AccountRightDBErrorLog.LogError("Error in GetItemBills: " + ex.Message + "  " + ex.InnerException?.Message);
            }
            return retval;
        }

        /// <summary>
        /// Updates an item bill and checks that the returned location ends in the bill's own UID,
        /// using the same true and false rules as UpdateItemPurchaseOrder.
        /// </summary>
        public bool UpdateItemBill(ItemBill itemBill)
        {
            try
            {
                Uri uri = new Uri(new ItemBillService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService).
                            Update(AccountRightDBGlobals.MyCompanyFile, itemBill, AccountRightDBGlobals.MyCompanyFileCredentials));
                Guid guid = new Guid(uri.Segments[uri.Segments.Length - 1]);
                if (guid == itemBill.UID) return true;
                else return false;
            }
            catch (ApiCommunicationException ex)
            {
                OnAccountRightDBGeneralError(ex);
                return false;
            }
            catch (Exception ex)
            {
                OnAccountRightDBGeneralError(ex);
                return false;
            }
        }

        /// <summary>
        /// Inserts an item bill and returns its new UID from the last segment of the returned
        /// location. On any failure it returns false, leaves NewItemBillUID as Guid.Empty and
        /// raises the general error event.
        /// </summary>
        public bool InsertItemBill(ItemBill itemBill, out Guid NewItemBillUID)
        {
            NewItemBillUID = Guid.Empty;
            try
            {
                Uri oResponseBillUri = new Uri(new ItemBillService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService).
                    Insert(AccountRightDBGlobals.MyCompanyFile, itemBill, AccountRightDBGlobals.MyCompanyFileCredentials));
                NewItemBillUID = new Guid(oResponseBillUri.Segments[oResponseBillUri.Segments.Length - 1]);
                return true;
            }
            catch (ApiCommunicationException ex)
            {
                OnAccountRightDBGeneralError(ex);
                return false;
            }
            catch (Exception ex)
            {
                OnAccountRightDBGeneralError(ex);
                return false;
            }
        }

        /// <summary>
        /// Looks up one item by UID with an OData guid literal. Returns null when there is no such
        /// item, or on any error, which goes to the general error handler.
        /// </summary>
        public Item GetItemByUID(Guid ItemUID)
        {
            try
            {
                ItemService itemService = new ItemService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
                // Guid formatting with no format string gives the hyphenated 8-4-4-4-12 form,
                // which goes inside the guid'...' literal; the same literal pattern is used by
                // every lookup by UID below.
                string uriFilter = string.Format("$filter=UID eq guid'{0}'", ItemUID);
                PagedCollection<Item> items = itemService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                if (items.Count == null) return null;
                return items.Items.FirstOrDefault();
            }
            catch (ApiCommunicationException ex)
            {
                OnAccountRightDBGeneralError(ex);
                return null;
            }
            catch (Exception ex)
            {
                OnAccountRightDBGeneralError(ex);
                return null;
            }
        }

        /// <summary>
        /// Looks up one supplier by UID. It returns null when the count is null, when there is no
        /// match, or after any exception, which goes to the general error event.
        /// </summary>
        public Supplier GetSupplierByUID(Guid SupplierUID)
        {
            try
            {
                SupplierService supplierService = new SupplierService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
                string uriFilter = string.Format("$filter=UID eq guid'{0}'", SupplierUID);
                PagedCollection<Supplier> suppliers = supplierService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                if (suppliers.Count == null) return null;
                return suppliers.Items.FirstOrDefault();
            }
            catch (ApiCommunicationException ex)
            {
                OnAccountRightDBGeneralError(ex);
                return null;
            }
            catch (Exception ex)
            {
                OnAccountRightDBGeneralError(ex);
                return null;
            }
        }

        /// <summary>
        /// Looks up one tax code by UID, with the same null results and error routing as
        /// GetSupplierByUID.
        /// </summary>
        public TaxCode GetTaxCodeByUID(Guid TaxCodeUID)
        {
            try
            {
                TaxCodeService taxCodeService = new TaxCodeService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
                string uriFilter = string.Format("$filter=UID eq guid'{0}'", TaxCodeUID);
                PagedCollection<TaxCode> taxCodes = taxCodeService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                if (taxCodes.Count == null) return null;
                return taxCodes.Items.FirstOrDefault();
            }
            catch (ApiCommunicationException ex)
            {
                OnAccountRightDBGeneralError(ex);
                return null;
            }
            catch (Exception ex)
            {
                OnAccountRightDBGeneralError(ex);
                return null;
            }
        }

        /// <summary>
        /// Looks up one employee by UID, with the same null results and error routing as
        /// GetSupplierByUID.
        /// </summary>
        public Employee GetEmployeeByUID(Guid EmployeeUID)
        {
            try
            {
                EmployeeService employeeService = new EmployeeService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
                string uriFilter = string.Format("$filter=UID eq guid'{0}'", EmployeeUID);
                PagedCollection<Employee> employees = employeeService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                if (employees.Count == null) return null;
                return employees.Items.FirstOrDefault();
            }
            catch (ApiCommunicationException ex)
            {
                OnAccountRightDBGeneralError(ex);
                return null;
            }
            catch (Exception ex)
            {
                OnAccountRightDBGeneralError(ex);
                return null;
            }
        }
        
        /// <summary>
        /// Reads invoices dated within an inclusive day range, in pages of 500, optionally limited
        /// to one salesperson. This reader makes no Started report, so the first progress event is
        /// the Progress report after page one. Cancelling there or later returns null. A failure is
        /// logged and the invoices read so far are returned.
        /// </summary>
        public List<Invoice> GetInvoices(Guid EmployeeUID, DateTime FromDate, DateTime ToDate)
        {
            List<Invoice> retval = new List<Invoice>();
            int lTotalPages;
            string uriFilter;
            string uriPageFilter;
            string strFromDateString;
            string strToDateString;

            try
            {
                // The date is turned into the text used inside the datetime'...' literal by
                // DateTimeFuncs.FormatDateTimeToODataDateString.
                strFromDateString = DateTimeFuncs.FormatDateTimeToODataDateString(FromDate);
                // The upper bound is ToDate plus one day with 'lt', so records on ToDate are
                // included whatever time they carry. For example, ToDate 5 March gives a bound of
                // 6 March, which leaves out records stamped exactly at midnight on 6 March.
                strToDateString = DateTimeFuncs.FormatDateTimeToODataDateString(ToDate.AddDays(1));
                InvoiceService invoiceService = new InvoiceService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
                const int pageSize = 500;
                uriPageFilter = string.Format("$top={0}&$skip={1}", pageSize, 0);
                // Guid.Empty means no salesperson restriction; any other value adds a
                // Salesperson/UID match, and the same choice is repeated for every page.
                if (EmployeeUID==Guid.Empty)
                    uriFilter = string.Format("$filter=Date ge datetime'{0}' and Date lt datetime'{1}'&{2}", strFromDateString, strToDateString, uriPageFilter);
                else uriFilter = string.Format("$filter=Date ge datetime'{0}' and Date lt datetime'{1}' and Salesperson/UID eq guid'{2}'&{3}", strFromDateString, strToDateString, EmployeeUID, uriPageFilter);
                PagedCollection<Invoice> invoices = invoiceService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                // Calculate the total pages
                if (invoices.Count == null) return retval;
                foreach (var oItem in invoices.Items) retval.Add(oItem);
                // For example, 1001 invoices give 1001/500 = 2.002, rounded up to 3 pages, which
                // skip 0, 500 and 1000.
                lTotalPages = (int)Math.Ceiling(invoices.Count.Value / (double)pageSize);
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting invoices from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, 1), lTotalPages, 1))
                    return null;
                // Loop through the pages
                for (int page = 2; page <= lTotalPages; page++)
                {
                    // Only the paging part changes between pages; the date bounds and the
                    // salesperson clause stay the same as for page one.
                    uriPageFilter = string.Format("$top={0}&$skip={1}", pageSize, pageSize * (page - 1));
                    if (EmployeeUID == Guid.Empty)
                        uriFilter = string.Format("$filter=Date ge datetime'{0}' and Date lt datetime'{1}'&{2}", strFromDateString, strToDateString, uriPageFilter);
                    else uriFilter = string.Format("$filter=Date ge datetime'{0}' and Date lt datetime'{1}' and Salesperson/UID eq guid'{2}'&{3}", strFromDateString, strToDateString, EmployeeUID, uriPageFilter);
                    invoices = invoiceService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                    foreach (var oItem in invoices.Items) retval.Add(oItem);
                    if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting invoices from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, page), lTotalPages, page))
                        return null;
                }
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Getting invoices from AccountRight ...", retval.Count + " invoices read ok. ", lTotalPages, lTotalPages))
                        return retval;
                    else return retval;
            }
            catch (Exception ex)
            {
                // A failure at any page is logged with its inner message, and the invoices
                // gathered before it are returned.
                AccountRightDBErrorLog.LogError("Error in GetInvoices: " + ex.Message + "  " + ex.InnerException?.Message);
            }
            return retval;
        }

        /// <summary>
        /// Looks up one invoice by UID. It returns null on a null count, on no match, or after any
        /// exception, which goes to the general error event.
        /// </summary>
        public Invoice GetInvoiceByUID(Guid invoiceUID)
        {
            try
            {
                InvoiceService invoiceService = new InvoiceService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
                string uriFilter = string.Format("$filter=UID eq guid'{0}'", invoiceUID);
                PagedCollection<Invoice> invoices = invoiceService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                if (invoices.Count == null) return null;
                return invoices.Items.FirstOrDefault();
            }
            catch (ApiCommunicationException ex)
            {
                OnAccountRightDBGeneralError(ex);
                return null;
            }
            catch (Exception ex)
            {
                OnAccountRightDBGeneralError(ex);
                return null;
            }
        }

        /// <summary>
        /// Looks up one item invoice by UID, with the same null results and error routing as
        /// GetInvoiceByUID.
        /// </summary>
        public ItemInvoice GetItemInvoiceByUID(Guid ItemInvoiceUID)
        {
            try
            {
                ItemInvoiceService itemInvoiceService = new ItemInvoiceService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
                string uriFilter = string.Format("$filter=UID eq guid'{0}'", ItemInvoiceUID);
                PagedCollection<ItemInvoice> itemInvoices = itemInvoiceService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                if (itemInvoices.Count == null) return null;
                return itemInvoices.Items.FirstOrDefault();
            }
            catch (ApiCommunicationException ex)
            {
                OnAccountRightDBGeneralError(ex);
                return null;
            }
            catch (Exception ex)
            {
                OnAccountRightDBGeneralError(ex);
                return null;
            }
        }

        /// <summary>
        /// Looks up one sale order by UID, with the same null results and error routing as
        /// GetInvoiceByUID.
        /// </summary>
        public Order GetOrderByUID(Guid orderUID)
        {
            try
            {
                OrderService orderService = new OrderService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
                string uriFilter = string.Format("$filter=UID eq guid'{0}'", orderUID);
                PagedCollection<Order> orders = orderService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                if (orders.Count == null) return null;
                return orders.Items.FirstOrDefault();
            }
            catch (ApiCommunicationException ex)
            {
                OnAccountRightDBGeneralError(ex);
                return null;
            }
            catch (Exception ex)
            {
                OnAccountRightDBGeneralError(ex);
                return null;
            }
        }

        /// <summary>
        /// Reads customer payments dated from FromDate through ToDate, in pages of 500. The date
        /// range is built the same way as in GetInvoices, with no salesperson option. There is no
        /// Started report. Cancelling after any page returns null, and a failure logs the error and
        /// returns the payments read so far.
        /// </summary>
        public List<CustomerPayment> GetCustomerPayments(DateTime FromDate, DateTime ToDate)
        {
            List<CustomerPayment> retval = new List<CustomerPayment>();
            int lTotalPages;
            string uriFilter;
            string uriPageFilter;
            string strFromDateString;
            string strToDateString;

            try
            {
                strFromDateString = DateTimeFuncs.FormatDateTimeToODataDateString(FromDate);
                // The upper bound is ToDate plus one day, used with "lt", the same inclusive-day
                // rule as GetInvoices.
                strToDateString = DateTimeFuncs.FormatDateTimeToODataDateString(ToDate.AddDays(1));
                CustomerPaymentService customerPaymentService = new CustomerPaymentService(AccountRightDBGlobals.MyAPIConfiguration, null, AccountRightDBGlobals.MyOAuthKeyService);
                const int pageSize = 500;
                uriPageFilter = string.Format("$top={0}&$skip={1}", pageSize, 0);
                uriFilter = string.Format("$filter=Date ge datetime'{0}' and Date lt datetime'{1}'&{2}", strFromDateString, strToDateString, uriPageFilter);
                PagedCollection<CustomerPayment> customerPayments = customerPaymentService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                // Calculate the total pages
                if (customerPayments.Count == null) return retval;
                foreach (var oItem in customerPayments.Items) retval.Add(oItem);
                lTotalPages = (int)Math.Ceiling(customerPayments.Count.Value / (double)pageSize);
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting CustomerPayments from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, 1), lTotalPages, 1))
                    return null;
                // Loop through the pages
                for (int page = 2; page <= lTotalPages; page++)
                {
                    uriPageFilter = string.Format("$top={0}&$skip={1}", pageSize, pageSize * (page - 1));
                    // The date filter is rebuilt around each page's paging terms, so every page is
                    // taken from the same date range that the count describes.
                    uriFilter = string.Format("$filter=Date ge datetime'{0}' and Date lt datetime'{1}'&{2}", strFromDateString, strToDateString, uriPageFilter);
                    customerPayments = customerPaymentService.GetRange(AccountRightDBGlobals.MyCompanyFile, uriFilter, AccountRightDBGlobals.MyCompanyFileCredentials, null);
                    foreach (var oItem in customerPayments.Items) retval.Add(oItem);
                    if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Getting CustomerPayments from AccountRight ...", GenFuncsPC.GetPercentageString(lTotalPages, page), lTotalPages, page))
                        return null;
                }
                if (ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Completed, "Getting CustomerPayments from AccountRight ...", retval.Count + " CustomerPayments read ok. ", lTotalPages, lTotalPages))
                        return retval;
                    else return retval;
            }
            catch (Exception ex)
            {
                // Logs the failure with its inner message; the method then returns the list as far
                // as it got.
                AccountRightDBErrorLog.LogError("Error in GetCustomerPayments: " + ex.Message + "  " + ex.InnerException?.Message);
            }
            return retval;
        }
        #endregion
    }
}
