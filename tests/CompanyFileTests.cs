/*
 * Checks that company files are listed from the local, network and cloud libraries, and that a
 * chosen file opens only with the right password. The tests run against the ServerTest base, using
 * its ListCompanyFiles, Open, db, progress and errors members. Cloud tests point
 * ACCOUNTRIGHT_CLOUD_API_URL at the local server.
 */
using System;
using System.Linq;
using EvnoTia.ARScan.Data.AccountRightDBLib;
using EvnoTia.Common;
using MYOB.AccountRight.SDK.Contracts;
using Xunit;

namespace AccountRightDBLib.Tests
{
    public class CompanyFileTests : ServerTest
    {
        [Fact]
        public void LocalLibraryListsItsCompanyFiles()
        {
            CompanyFile[] files = ListCompanyFiles(enumLibraryLocation.llLocal, null);
            // The order matters: the first file is the one whose URI is then classed as local.
            Assert.Equal(new[] { "Clearwater Hardware", "Sample Trading" }, files.Select(f => f.Name));
            Assert.Equal(enumLibraryLocation.llLocal, AccountRightDBUtils.GetLibraryLocationByUri(files[0].Uri));
        }

        [Fact]
        public void NetworkLibraryFilesLieOnTheNetwork()
        {
            CompanyFile[] files = ListCompanyFiles(enumLibraryLocation.llNetwork, "127.0.0.1");
            Assert.Equal(2, files.Length);
            Assert.Equal(enumLibraryLocation.llNetwork, AccountRightDBUtils.GetLibraryLocationByUri(files[0].Uri));
        }

        [Fact]
        public void CloudLibraryIsListedAfterSignIn()
        {
            // With the setting aimed at the local server, ApiRequest.Resolve rewrites cloud
            // addresses onto it; without the setting, Resolve throws before sending.
            Environment.SetEnvironmentVariable(CloudUrlSetting, "http://localhost:8080/accountright");
            Assert.Equal(2, ListCompanyFiles(enumLibraryLocation.llCloud, null).Length);
            Assert.NotNull(AccountRightDBGlobals.MyOAuthKeyService.OAuthResponse);
        }

        [Fact]
        public void UnreachableLibraryRaisesTheErrorEvent()
        {
            string message = null;
            db.HandleCompanyFilesError += m => message = m;
            Assert.Null(ListCompanyFiles(enumLibraryLocation.llNetwork, "127.0.0.2"));
            Assert.Contains("127.0.0.2", message);
            Assert.Equal(BLProgressEventArgs.enumProgressStatus.Error, progress.Last().Status);
        }

        [Fact]
        public void OpeningNeedsAChosenFileAndTheRightPassword()
        {
            Open();
            Assert.Equal("Clearwater Hardware Pty Ltd", AccountRightDBGlobals.MyCompanyDetails.Name);
            AccountRightDBGlobals.MyARDBPassword = "wrong";
            // With a wrong password the cftoken no longer matches, so ApiServer answers 401 and
            // one error is recorded.
            Assert.False(db.CheckCompanyFileConnection());
            Assert.Single(errors);
            AccountRightDBGlobals.MyCompanyFile = null;
            Assert.False(db.CheckCompanyFileConnection());
            Assert.Equal(2, errors.Count);
        }

        [Fact]
        public void CloudCompanyFileOpensThroughTheSettingAfterSignIn()
        {
            Environment.SetEnvironmentVariable(CloudUrlSetting, "http://localhost:8080/accountright");
            // Resolve keeps the path after /accountright, so the server finds the file by the Id
            // at the end of this cloud address.
            AccountRightDBGlobals.MyCompanyFile = new CompanyFile { Uri = new Uri("https://ar1.api.myob.com/accountright/c0a1e000-0000-4000-8000-000000000001") };
            Assert.True(db.CheckCompanyFileConnection());
            Assert.Equal("Clearwater Hardware Pty Ltd", AccountRightDBGlobals.MyCompanyDetails.Name);
            Assert.False(AccountRightDBGlobals.MyOAuthKeyService.OAuthResponse.HasExpired);
        }
    }
}
