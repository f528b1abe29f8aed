// Opens the first company file of this computer's library and prints its company's name and its
// active items: `Example.exe <user name> [password]`.
using System;
using EvnoTia.ARScan.Data.AccountRightDBLib;
using MYOB.AccountRight.SDK.Contracts.Version2.Inventory;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With no arguments the user name is Administrator and the password is empty; both go
            // into the shared AccountRightDBGlobals, not into db.
            AccountRightDBGlobals.MyARDBUserName = args.Length > 0 ? args[0] : "Administrator";
            AccountRightDBGlobals.MyARDBPassword = args.Length > 1 ? args[1] : "";

            AccountRightDB db = new AccountRightDB();
            db.ReportProgress += e => Console.WriteLine("[{0}] {1} {2} ({3}/{4})", e.Status, e.Caption, e.ProgressMessage, e.Pos, e.Max);
            // Only the first listed file is kept; when none comes back, MyCompanyFile stays null
            // and the check below fails.
            db.HandleCompanyFilesReceived += files => { if (files.Length > 0) AccountRightDBGlobals.MyCompanyFile = files[0]; };
            db.HandleCompanyFilesError += message => Console.Error.WriteLine("Company files: " + message);

            // The handlers are attached before this call because the file is chosen inside the
            // received event.
            db.GetCompanyFiles(enumLibraryLocation.llLocal, null);
            // The null test runs first, so the connection check is only tried with a chosen file;
            // exit code 1 means nothing could be opened.
            if (AccountRightDBGlobals.MyCompanyFile == null || !db.CheckCompanyFileConnection())
            {
                Console.Error.WriteLine("No company file could be opened.");
                return 1;
            }
            Console.WriteLine("Company: " + AccountRightDBGlobals.MyCompanyDetails.Name);
            // Company details are read only after a successful connection check, in the same order
            // the tests use.
            foreach (Item item in db.GetItems())
                Console.WriteLine("Item {0}  {1}", item.Number, item.Name);
            return 0;
        }
    }
}
