// Stand-in for the MYOB AccountRight API SDK, which is not served here: the company-file
// contracts and the page of records that a list request answers with.
using System;

namespace MYOB.AccountRight.SDK.Contracts
{
    public class CompanyFile
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Uri Uri { get; set; }
    }
}

namespace MYOB.AccountRight.SDK.Contracts.Version2
{
    public class BaseEntity
    {
        public Guid UID { get; set; }
    }

    public class Company
    {
        public string Name { get; set; }
    }

    public class PagedCollection<T>
    {
        public T[] Items { get; set; }
        public long? Count { get; set; }
        public Uri NextPageLink { get; set; }
    }
}
