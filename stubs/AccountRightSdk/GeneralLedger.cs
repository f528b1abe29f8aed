// Stand-in for the MYOB AccountRight API SDK, which is not served here: the GeneralLedger records
// and their services, each service only the resource path of its records.
using MYOB.AccountRight.SDK.Contracts.Version2;
using MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger;

namespace MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger
{
    public class Account : BaseEntity
    {
        public string Name { get; set; }
    }

    public class Job : BaseEntity
    {
        public string Number { get; set; }
    }

    public class TaxCode : BaseEntity
    {
        public string Code { get; set; }
    }

    public class LinkedAccount : BaseEntity
    {
    }
}

namespace MYOB.AccountRight.SDK.Services.GeneralLedger
{
    public class AccountService : ResourceService<Account>
    {
        /// <summary>
        /// The configuration and the second argument go unused in these services, unlike the SDK's
        /// services, which build their requests with them.
        /// </summary>
        public AccountService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "GeneralLedger/Account") { }
    }

    public class JobService : ResourceService<Job>
    {
        public JobService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "GeneralLedger/Job") { }
    }

    public class TaxCodeService : ResourceService<TaxCode>
    {
        public TaxCodeService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "GeneralLedger/TaxCode") { }
    }

    public class LinkedAccountService : ResourceService<LinkedAccount>
    {
        public LinkedAccountService(IApiConfiguration configuration, object ignored, IOAuthKeyService keyService)
            : base(keyService, "GeneralLedger/LinkedAccount") { }
    }
}
