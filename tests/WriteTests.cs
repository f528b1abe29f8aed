/*
 * Writes sales, adjustments and purchases through the library and reads them back from the server.
 * Creating a record reports success as a bool and returns the new UID through an out parameter,
 * which the test then uses to fetch the record. Updates find the existing record by UID. A write
 * the server refuses returns false and raises the general error event, and a create that fails
 * leaves its out UID empty.
 */
using System;
using System.Linq;
using EvnoTia.ARScan.Data.AccountRightDBLib;
using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts.Version2.Inventory;
using MYOB.AccountRight.SDK.Contracts.Version2.Purchase;
using MYOB.AccountRight.SDK.Contracts.Version2.Sale;
using Xunit;

namespace AccountRightDBLib.Tests
{
    public class WriteTests : ServerTest
    {
        public WriteTests() { Open(); }

        [Fact]
        public void SalesAndAdjustmentsAreCreatedUnderNewUIDs()
        {
            Guid invoiceUID, orderUID, paymentUID;
            // An inventory adjustment reports success only, with no UID to read it back by.
            Assert.True(db.DoInventoryAdjustment(new InventoryAdjustment { Memo = "Stocktake" }));
            Assert.True(db.CreateItemInvoice(new ItemInvoice { Number = "00000300", Date = new DateTime(2024, 5, 1) }, out invoiceUID));
            Assert.Equal("00000300", db.GetItemInvoiceByUID(invoiceUID).Number);
            Assert.True(db.CreateItemOrder(new ItemOrder { Number = "00000301" }, out orderUID));
            Assert.Equal("00000301", db.GetOrderByUID(orderUID).Number);
            Assert.True(db.CreateCustomerPayment(new CustomerPayment { Date = new DateTime(2024, 5, 2) }, out paymentUID));
            // From and to are the same day, so this also shows that a range of one day finds a
            // record dated on that day.
            Assert.Equal(paymentUID, db.GetCustomerPayments(new DateTime(2024, 5, 2), new DateTime(2024, 5, 2)).Single().UID);
            Assert.Empty(errors);
        }

        [Fact]
        public void PurchasesAreInsertedAndUpdated()
        {
            Guid billUID;
            Assert.True(db.InsertItemBill(new ItemBill { Number = "B-0003" }, out billUID));
            // Single requires that exactly one bill with the new number was stored.
            Assert.Equal(billUID, db.GetItemBills("$filter=Number eq 'B-0003'").Single().UID);
            Assert.True(db.UpdateItemBill(new ItemBill { UID = billUID, Number = "B-0004" }));
            // This UID belongs to a purchase order already in the data file, so this changes it
            // and adds none.
            Assert.True(db.UpdateItemPurchaseOrder(new ItemPurchaseOrder { UID = new Guid("b0000000-0000-4000-8000-000000000001"), Number = "PO-0009" }));
            // Reading by the new number shows the update renamed the bill instead of adding
            // another.
            Assert.Equal("B-0004", db.GetItemBills("$filter=Number eq 'B-0004'").Single().Number);
            Assert.Single(db.GetItemPurchaseOrders("$filter=Number eq 'PO-0009'"));
        }

        [Fact]
        public void ARefusedWriteRaisesTheGeneralErrorAndFails()
        {
            Guid invoiceUID;
            // A freshly made UID matches no bill, so the server refuses the update. The error
            // reaches the handler as an ApiCommunicationException that names RecordNotFound.
            Assert.False(db.UpdateItemBill(new ItemBill { UID = Guid.NewGuid(), Number = "B-0005" }));
            Assert.Equal("RecordNotFound", ((ApiCommunicationException)errors.Single()).Errors.Single().Name);
            // Wrong credentials make the server refuse the create, so it returns false and leaves
            // the out UID as Guid.Empty.
            AccountRightDBGlobals.MyCompanyFileCredentials = new CompanyFileCredentials("Administrator", "wrong");
            Assert.False(db.CreateItemInvoice(new ItemInvoice { Number = "00000302" }, out invoiceUID));
            Assert.Equal(Guid.Empty, invoiceUID);
        }
    }
}
