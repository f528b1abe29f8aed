/*
 * Starts an ApiServer for each test from a data file, with data.json as the default, and collects
 * the library's progress and error events into lists. The constructor also resets the static
 * AccountRightDBGlobals, so a test never inherits the company file, credentials or key service
 * left by another. Tests call Open before reading to choose the first local company file. Dispose
 * stops the server and clears the cloud URL setting.
 */
using System;
using System.Collections.Generic;
using AccountRightApiServer;
using EvnoTia.ARScan.Data.AccountRightDBLib;
using EvnoTia.Common;
using MYOB.AccountRight.SDK.Contracts;
using Xunit;

namespace AccountRightDBLib.Tests
{
    /// <summary>
    /// Starts the stand-in server in-process for each test, from the shipped data file unless a
    /// test names its own, and records what the library reports.
    /// </summary>
    public abstract class ServerTest : IDisposable
    {
        /// <summary>
        /// Dispose clears this environment variable, so a value set by one test does not reach the
        /// next.
        /// </summary>
        protected const string CloudUrlSetting = "ACCOUNTRIGHT_CLOUD_API_URL";
        private readonly ApiServer server;
        protected readonly AccountRightDB db = new AccountRightDB();
        protected readonly List<BLProgressEventArgs> progress = new List<BLProgressEventArgs>();
        protected readonly List<Exception> errors = new List<Exception>();

        protected ServerTest() : this("data.json") { }

        protected ServerTest(string dataFile)
        {
            server = new ApiServer(dataFile);
            server.Start();
            // The handlers are attached before Open runs, so events raised while connecting are
            // recorded as well, and Open then clears them.
            db.ReportProgress += e => progress.Add(e);
            db.HandleAccountRightDBGeneralError += e => errors.Add(e);
            // These globals are static and shared by every AccountRightDB, so each test starts
            // from the same user, password and empty selection.
            AccountRightDBGlobals.MyARDBUserName = "Administrator";
            AccountRightDBGlobals.MyARDBPassword = "secret";
            AccountRightDBGlobals.MyCompanyFile = null;
            AccountRightDBGlobals.MyCompanyDetails = null;
            AccountRightDBGlobals.MyOAuthKeyService = null;
        }

        protected CompanyFile[] ListCompanyFiles(enumLibraryLocation location, string computerName)
        {
            CompanyFile[] received = null;
            // The array comes only through the event, so null is returned if GetCompanyFiles
            // succeeds without raising it.
            CompanyFilesReceivedEventHandler handler = files => received = files;
            db.HandleCompanyFilesReceived += handler;
            Assert.True(db.GetCompanyFiles(location, computerName));
            // Detaching the handler keeps later listings from writing into a local variable that
            // is no longer used.
            db.HandleCompanyFilesReceived -= handler;
            return received;
        }

        /// <summary>Opens the first company file of the local library, as a program does.</summary>
        protected void Open()
        {
            AccountRightDBGlobals.MyCompanyFile = ListCompanyFiles(enumLibraryLocation.llLocal, null)[0];
            Assert.True(db.CheckCompanyFileConnection());
            progress.Clear();
        }

        public void Dispose()
        {
            // The server is stopped before the environment variable is cleared, and this runs
            // after every test.
            server.Stop();
            Environment.SetEnvironmentVariable(CloudUrlSetting, null);
        }
    }
}
