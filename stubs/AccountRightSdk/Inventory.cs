// Stand-in for the MYOB AccountRight API SDK, which is not served here: the Inventory records
// and their services, each service only the resource path of its records.
using MYOB.AccountRight.SDK.Contracts.Version2;
using MYOB.AccountRight.SDK.Contracts.Version2.Inventory;

namespace MYOB.AccountRight.SDK.Contracts.Version2.Inventory
{
    public class Item : BaseEntity
    {
        public string Number { get; set; }
        public string Name { get; set; }
    }

    public class ItemPriceMatrix : BaseEntity
    {
    }

    public class InventoryAdjustment : BaseEntity
    {
        public string Memo { get; set; }
    }
}

namespace MYOB.AccountRight.SDK.Services.Inventory
{
    public class ItemService : ResourceService<Item>
    {
        public ItemService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "Inventory/Item") { }
    }

    public class ItemPriceMatrixService : ResourceService<ItemPriceMatrix>
    {
        public ItemPriceMatrixService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "Inventory/ItemPriceMatrix") { }
    }

    public class InventoryAdjustmentService : ResourceService<InventoryAdjustment>
    {
        public InventoryAdjustmentService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "Inventory/Adjustment") { }
    }
}
