// Stand-in for the MYOB AccountRight API SDK, which is not served here: the Contact records
// and their services, each service only the resource path of its records.
using MYOB.AccountRight.SDK.Contracts.Version2;
using MYOB.AccountRight.SDK.Contracts.Version2.Contact;

namespace MYOB.AccountRight.SDK.Contracts.Version2.Contact
{
    public class Customer : BaseEntity
    {
    }

    public class Employee : BaseEntity
    {
        public string FirstName { get; set; }
    }

    public class Supplier : BaseEntity
    {
        public string CompanyName { get; set; }
    }
}

namespace MYOB.AccountRight.SDK.Services.Contact
{
    public class CustomerService : ResourceService<Customer>
    {
        public CustomerService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "Contact/Customer") { }
    }

    public class EmployeeService : ResourceService<Employee>
    {
        public EmployeeService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "Contact/Employee") { }
    }

    public class SupplierService : ResourceService<Supplier>
    {
        public SupplierService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "Contact/Supplier") { }
    }
}
