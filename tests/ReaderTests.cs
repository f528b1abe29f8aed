/*
 * Reads each list of the company file from the in-process server and checks the records and the
 * events it reports. ReaderTests covers whole lists, leaving out inactive records, cancelling from
 * a progress handler, date ranges that include the to day, a salesperson filter and OData filters
 * passed in by the caller. PagingTests writes its own data file with more than one page of items.
 * It then checks that the items arrive page by page, with a page event before each progress event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvnoTia.ARScan.Data.AccountRightDBLib;
using EvnoTia.Common;
using MYOB.AccountRight.SDK.Contracts;
using Xunit;

namespace AccountRightDBLib.Tests
{
    public class ReaderTests : ServerTest
    {
        private static readonly Guid SamTaylor = new Guid("e0000000-0000-4000-8000-000000000001");

        /// <summary>
        /// xUnit builds a new instance for every test, so every test opens the first local company
        /// file afresh, and Open clears the progress events that opening raised.
        /// </summary>
        public ReaderTests() { Open(); }

        [Fact]
        public void EachListIsReadWholeWithoutInactiveRecords()
        {
            // The expected sequences are exact and ordered, so every record the server holds as
            // inactive must be dropped and the server's order kept.
            Assert.Equal(new[] { "HW-100", "HW-200", "HW-300", "HW-500" }, db.GetItems().Select(i => i.Number));
            Assert.Equal(new[] { "Cash at Bank", "Sales" }, db.GetAccounts().Select(a => a.Name));
            Assert.Equal(new[] { "100", "101", "102" }, db.GetJobs().Select(j => j.Number));
            Assert.Equal(2, db.GetCustomers().Count);
            Assert.Single(db.GetItemPriceMatrix());
            Assert.Equal(new[] { "GST", "FRE" }, db.GetTaxCodes().Select(t => t.Code));
            Assert.Equal(new[] { "Sam", "Alex" }, db.GetEmployees().Select(e => e.FirstName));
            Assert.Equal(2, db.GetSuppliers().Count);
            Assert.Equal(2, db.GetLinkedAccounts().Count);
            Assert.Equal(2, db.GetPurchaseOrders().Count);
            Assert.Equal(2, db.GetPurchaseBills().Count);
            // Any read that raised the general error event would have added to this list.
            Assert.Empty(errors);
        }

        [Fact]
        public void AnEmptyListReadsAsDone()
        {
            // The second local company file is opened with an empty password, and this test relies
            // on that file having no tax code records.
            AccountRightDBGlobals.MyCompanyFile = ListCompanyFiles(enumLibraryLocation.llLocal, null)[1];
            AccountRightDBGlobals.MyARDBPassword = "";
            Assert.True(db.CheckCompanyFileConnection());
            Assert.Empty(db.GetTaxCodes());
            // Single throws on zero or several matches, so an empty read must still report exactly
            // one Progress event, and its message must be 100%.
            Assert.Equal("100%", progress.Single(p => p.Status == BLProgressEventArgs.enumProgressStatus.Progress).ProgressMessage);
        }

        [Fact]
        public void CancelFromProgressReturnsNull()
        {
            // Only Progress events are cancelled, so the Started event passes, the read stops at
            // its first page, and the result is null rather than a partial list.
            db.ReportProgress += e => e.Cancel = e.Status == BLProgressEventArgs.enumProgressStatus.Progress;
            Assert.Null(db.GetCustomers());
            // The first handler stays registered, but this one runs after it and sets Cancel to
            // true on every event, Started included.
            db.ReportProgress += e => e.Cancel = true;
            Assert.Null(db.GetEmployees());
        }

        [Fact]
        public void JobsWithoutHeaders()
        {
            // Passing true leaves out header jobs, so job 100, which the full list holds, is
            // missing here.
            Assert.Equal(new[] { "101", "102" }, db.GetJobs(true).Select(j => j.Number));
        }

        [Fact]
        public void InvoicesInADateRangeIncludeTheToDayNotTheNextMidnightAndMayBeOneSalespersons()
        {
            // Both values are at midnight, so the to value is the start of its day.
            DateTime from = new DateTime(2024, 2, 1), to = new DateTime(2024, 3, 5);
            // Guid.Empty means no salesperson filter. The numbers are sorted here because the test
            // does not rely on the order the invoices are read in.
            Assert.Equal(new[] { "00000102", "00000103", "00000105" }, db.GetInvoices(Guid.Empty, from, to).Select(i => i.Number).OrderBy(n => n));
            Assert.Equal(new[] { "00000103", "00000105" }, db.GetInvoices(SamTaylor, from, to).Select(i => i.Number).OrderBy(n => n));
        }

        [Fact]
        public void CustomerPaymentsInADateRangeLeaveOutTheNextMidnight()
        {
            // The single payment found falls at ten in the morning of the to day, so that day
            // counts in full. Single also fails if a payment at the following midnight is let in.
            Assert.Equal(new DateTime(2024, 3, 5, 10, 0, 0), db.GetCustomerPayments(new DateTime(2024, 3, 1), new DateTime(2024, 3, 5)).Single().Date);
        }

        [Fact]
        public void ItemPurchaseOrdersAndItemBillsWithTheCallersFilter()
        {
            // The filter string reaches the server as an OData query option, and only the matching
            // record comes back.
            Assert.Equal("PO-0001", db.GetItemPurchaseOrders("$filter=Status eq 'Open'").Single().Number);
            Assert.Equal("B-0002", db.GetItemBills("$filter=Status eq 'Closed'").Single().Number);
        }
    }

    public class PagingTests : ServerTest
    {
        /// <summary>
        /// WriteItems is static because the data file must exist before the base constructor starts
        /// the server from it.
        /// </summary>
        public PagingTests() : base(WriteItems(1001)) { Open(); }

        private static string WriteItems(int count)
        {
            string file = Path.GetTempFileName();
            // With a count of 1001 the range yields 1002 items, N1 to N1002. Only the last fails n
            // <= count, so it alone is inactive. Doubled braces are literal braces in
            // string.Format.
            string items = string.Join(",", Enumerable.Range(1, count + 1).Select(n => string.Format(
                "{{\"UID\":\"{0}\",\"Number\":\"N{1}\",\"IsActive\":{2}}}", Guid.NewGuid(), n, n <= count ? "true" : "false")));
            // The user name and password match the ones ServerTest sets, and the items sit under
            // the Inventory/Item key of the only company file.
            File.WriteAllText(file, "{\"CompanyFiles\":[{\"Id\":\"c0a1e000-0000-4000-8000-000000000001\",\"Name\":\"Big\",\"UserName\":\"Administrator\","
                + "\"Password\":\"secret\",\"Company\":{\"Name\":\"Big\"},\"Records\":{\"Inventory/Item\":[" + items + "]}}]}");
            return file;
        }

        [Fact]
        public void ItemsAreReadAndHandedOnPageByPageWithProgress()
        {
            List<string> events = new List<string>();
            db.HandleItemsReceived += page => events.Add("Page of " + page.Items.Length);
            db.ReportProgress += p => events.Add(p.Status + " " + p.Max + "/" + p.Pos);
            Assert.Equal(Enumerable.Range(1, 1001).Select(n => "N" + n), db.GetItems().Select(i => i.Number));
            // Max starts at 1 and grows to 2 once the first page of 1000 shows there is more to
            // read. Each page is handed on before the progress event that counts it, and the last
            // page holds a single item.
            Assert.Equal("Started 1/0, Page of 1000, Progress 2/1, Page of 1, Progress 2/2, Completed 2/2", string.Join(", ", events));
        }
    }
}
