/*
 * Looks up records in an opened company file: records by UID, a linked account by description, and
 * an item invoice by number. It also checks that absent records give null with no error recorded.
 * The constructor opens the file, and xUnit runs it before each test on a fresh instance.
 */
using System;
using EvnoTia.ARScan.Data.AccountRightDBLib;
using Xunit;

namespace AccountRightDBLib.Tests
{
    public class LookupTests : ServerTest
    {
        public LookupTests() { Open(); }

        [Fact]
        public void RecordsAreFoundByUID()
        {
            Assert.Equal("Cordless Drill", db.GetItemByUID(new Guid("1e000000-0000-4000-8000-000000000002")).Name);
            Assert.Equal("Fastener Supplies", db.GetSupplierByUID(new Guid("50000000-0000-4000-8000-000000000002")).CompanyName);
            Assert.Equal("FRE", db.GetTaxCodeByUID(new Guid("7a000000-0000-4000-8000-000000000002")).Code);
            Assert.Equal("Alex", db.GetEmployeeByUID(new Guid("e0000000-0000-4000-8000-000000000002")).FirstName);
            Assert.Equal("00000105", db.GetInvoiceByUID(new Guid("1f000000-0000-4000-8000-000000000105")).Number);
            Assert.Equal("00000101", db.GetItemInvoiceByUID(new Guid("1f000000-0000-4000-8000-000000000101")).Number);
            Assert.Equal("00000201", db.GetOrderByUID(new Guid("0d000000-0000-4000-8000-000000000201")).Number);
            Assert.Empty(errors);
        }

        [Fact]
        public void LinkedAccountIsFoundByADescriptionWithAQuote()
        {
            // ODataFilter reads a doubled quote inside a quoted literal as one quote, so a filter
            // on this description matches only if its apostrophe is sent doubled.
            Assert.Equal(new Guid("11a00000-0000-4000-8000-000000000002"), db.GetLinkedAccountNameByDescription("Customer's Freight Income").UID);
        }

        [Fact]
        public void AbsentRecordsGiveNullWithoutAnError()
        {
            // ApiServer answers every record GET with a list and never with 404, so an unknown UID
            // gives an empty list that each lookup must turn into null.
            Guid absent = Guid.NewGuid();
            Assert.Null(db.GetItemByUID(absent));
            Assert.Null(db.GetSupplierByUID(absent));
            Assert.Null(db.GetTaxCodeByUID(absent));
            Assert.Null(db.GetEmployeeByUID(absent));
            Assert.Null(db.GetInvoiceByUID(absent));
            Assert.Null(db.GetItemInvoiceByUID(absent));
            Assert.Null(db.GetOrderByUID(absent));
            Assert.Null(db.GetLinkedAccountNameByDescription("No such link"));
            Assert.Empty(errors);
        }

        [Fact]
        public void ItemInvoiceNumberExistsOnlyWhenAnInvoiceHasIt()
        {
            // True needs an item invoice whose Number is exactly 00000103, and 00000999 must find
            // none.
            Assert.True(db.ItemInvoiceExistsByInvoiceNumber("00000103"));
            Assert.False(db.ItemInvoiceExistsByInvoiceNumber("00000999"));
        }
    }
}
