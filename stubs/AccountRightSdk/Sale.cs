// Stand-in for the MYOB AccountRight API SDK, which is not served here: the Sale records
// and their services, each service only the resource path of its records.
using System;
using MYOB.AccountRight.SDK.Contracts.Version2;
using MYOB.AccountRight.SDK.Contracts.Version2.Sale;

namespace MYOB.AccountRight.SDK.Contracts.Version2.Sale
{
    public class Invoice : BaseEntity
    {
        public string Number { get; set; }
    }

    public class ItemInvoice : BaseEntity
    {
        public string Number { get; set; }
        public DateTime Date { get; set; }
    }

    public class Order : BaseEntity
    {
        public string Number { get; set; }
    }

    public class ItemOrder : BaseEntity
    {
        public string Number { get; set; }
    }

    /// <summary>
    /// CustomerPayment carries only Date here; the SDK's record also holds the customer and the
    /// amount received, among other fields.
    /// </summary>
    public class CustomerPayment : BaseEntity
    {
        public DateTime Date { get; set; }
    }
}

namespace MYOB.AccountRight.SDK.Services.Sale
{
    public class InvoiceService : ResourceService<Invoice>
    {
        public InvoiceService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "Sale/Invoice") { }
    }

    public class ItemInvoiceService : ResourceService<ItemInvoice>
    {
        public ItemInvoiceService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "Sale/Invoice/Item") { }
    }

    public class OrderService : ResourceService<Order>
    {
        public OrderService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "Sale/Order") { }
    }

    public class ItemOrderService : ResourceService<ItemOrder>
    {
        public ItemOrderService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "Sale/Order/Item") { }
    }

    public class CustomerPaymentService : ResourceService<CustomerPayment>
    {
        public CustomerPaymentService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "Sale/CustomerPayment") { }
    }
}
