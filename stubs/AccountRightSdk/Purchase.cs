// Stand-in for the MYOB AccountRight API SDK, which is not served here: the Purchase records
// and their services, each service only the resource path of its records.
using MYOB.AccountRight.SDK.Contracts.Version2;
using MYOB.AccountRight.SDK.Contracts.Version2.Purchase;

namespace MYOB.AccountRight.SDK.Contracts.Version2.Purchase
{
    /// <summary>
    /// PurchaseOrder and Bill carry no fields of their own here, while the SDK's records hold
    /// numbers, dates, suppliers and lines.
    /// </summary>
    public class PurchaseOrder : BaseEntity
    {
    }

    public class Bill : BaseEntity
    {
    }

    public class ItemPurchaseOrder : BaseEntity
    {
        public string Number { get; set; }
    }

    public class ItemBill : BaseEntity
    {
        public string Number { get; set; }
    }
}

namespace MYOB.AccountRight.SDK.Services.Purchase
{
    public class PurchaseOrderService : ResourceService<PurchaseOrder>
    {
        public PurchaseOrderService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "Purchase/Order") { }
    }

    public class BillService : ResourceService<Bill>
    {
        public BillService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "Purchase/Bill") { }
    }

    public class ItemPurchaseOrderService : ResourceService<ItemPurchaseOrder>
    {
        public ItemPurchaseOrderService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "Purchase/Order/Item") { }
    }

    public class ItemBillService : ResourceService<ItemBill>
    {
        public ItemBillService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "Purchase/Bill/Item") { }
    }
}
