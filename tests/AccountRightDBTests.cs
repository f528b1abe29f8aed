/*
 * Checks AccountRightDB members that the tests call directly, without the ServerTest base. They
 * cover the fixed payment method list, the progress event and its cancel flag, the one-line API
 * error format, cloud sign-in, and the log line written when a read fails. Tests share the static
 * AccountRightDBGlobals, so each one sets the globals it reads before asserting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvnoTia.ARScan.Data.AccountRightDBLib;
using EvnoTia.Common;
using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts;
using Xunit;

namespace AccountRightDBLib.Tests
{
    public class AccountRightDBTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own AccountRightDB,
        /// while the static globals outlive it.
        /// </summary>
        private readonly AccountRightDB db = new AccountRightDB();

        [Fact]
        public void PaymentMethodsAreTheFixedListWithNewUIDs()
        {
            List<ARScanPaymentMethod> methods = db.GetPaymentMethods();
            Assert.Equal(11, methods.Count);
            Assert.Equal("American Express", methods[0].Name);
            Assert.Equal("Visa", methods[10].Name);
            // Every one of the 11 UIDs must be non-empty, and no two may be equal.
            Assert.Equal(11, methods.Select(m => m.UID).Where(uid => uid != Guid.Empty).Distinct().Count());
        }

        [Fact]
        public void ProgressReachesTheHandlerWhichMayCancel()
        {
            // Before any handler is attached, a report must not signal cancel.
            Assert.False(db.ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Started, "c", "m", 1, 0));
            BLProgressEventArgs seen = null;
            // The handler cancels only at Pos 3, so the call with pos 2 returns false and the call
            // with pos 3 returns true; the last two arguments are max then pos, as "4|2" shows.
            db.ReportProgress += e => { seen = e; e.Cancel = e.Pos == 3; };
            Assert.False(db.ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Caption", "Message", 4, 2));
            Assert.Equal(BLProgressEventArgs.enumProgressStatus.Progress, seen.Status);
            Assert.Equal("Caption|Message|4|2", string.Join("|", seen.Caption, seen.ProgressMessage, seen.Max, seen.Pos));
            Assert.True(db.ReportProgressAndCheckCancel(BLProgressEventArgs.enumProgressStatus.Progress, "Caption", "Message", 4, 3));
        }

        [Fact]
        public void ApiErrorDetailIsOneLine()
        {
            Error detail = new Error { Name = "ValidationError", Message = "Bad", AdditionalDetails = "Number", ErrorCode = 10 };
            // The expected text pins the exact labels and spacing, so any change to the format
            // must change this string too.
            Assert.Equal("  Additional Details: Number   ErrorCode: 10   Message: Bad   Name ValidationError",
                db.FormatApiCommunicationExceptionDetailAsString(detail));
            // A null detail must not throw; the method returns text that starts with its own error
            // prefix.
            Assert.StartsWith("Error in FormatApiCommunicationExceptionDetailAsString:  ", db.FormatApiCommunicationExceptionDetailAsString(null));
        }

        [Fact]
        public void CloudSignInHoldsFreshTokens()
        {
            // Clearing the key service first makes the checks below depend on this sign-in and not
            // on state left by another test.
            AccountRightDBGlobals.MyOAuthKeyService = null;
            Assert.True(db.DoCloudAuthorisation());
            Assert.Equal("https://api.myob.com/accountright", AccountRightDBGlobals.MyAPIConfiguration.ApiBaseUrl);
            Assert.False(AccountRightDBGlobals.MyOAuthKeyService.OAuthResponse.HasExpired);
        }

        [Fact]
        public void AFailedReadIsLoggedWithItsDate()
        {
            string logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvnoTia", "ARScan", "ARScanLog.txt");
            // Deleting the log folder makes sure the last line read below was written by this
            // test.
            if (Directory.Exists(Path.GetDirectoryName(logFile))) Directory.Delete(Path.GetDirectoryName(logFile), true);
            // The company file points at port 1 on loopback, where the test expects GetEmployees
            // to fail, return an empty list and log the failure.
            AccountRightDBGlobals.MyCompanyFile = new CompanyFile { Uri = new Uri("http://127.0.0.1:1/accountright/unreachable") };
            AccountRightDBGlobals.MyCompanyFileCredentials = new CompanyFileCredentials("Administrator", "");
            Assert.Empty(db.GetEmployees());
            // The pattern needs a date and time stamp, then the method name, then the failed
            // request in the form ApiRequest gives its message: "GET <uri> failed".
            Assert.Matches(@"^\d\d/\d\d/\d\d \d\d:\d\d:\d\d: Error in GetEmployees: GET http://127.0.0.1:1/", File.ReadLines(logFile).Last());
            AccountRightDBGlobals.MyCompanyFile = null;
            // With no company file at all, GetSuppliers must still return an empty list and log
            // the error rather than throw.
            Assert.Empty(db.GetSuppliers());
            Assert.Contains(": Error in GetSuppliers: ", File.ReadLines(logFile).Last());
        }
    }
}
