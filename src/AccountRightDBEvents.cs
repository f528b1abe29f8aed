/*
 * Declares callback signatures for reporting errors and results from company file lookups and item
 * retrieval. The general error callback takes the exception itself, while the company file and
 * item ones take only its message.
 */
using MYOB.AccountRight.SDK.Contracts;
using MYOB.AccountRight.SDK.Contracts.Version2;
using MYOB.AccountRight.SDK.Contracts.Version2.Inventory;
using System;

namespace EvnoTia.ARScan.Data.AccountRightDBLib
{
    //General
    public delegate void GeneralErrorEventHandlerAccountRightDB(Exception TheException);

    //CompanyFiles
    public delegate void CompanyFilesErrorEventHandler(string ExceptionMessage);
    public delegate void CompanyFilesReceivedEventHandler(CompanyFile[] companyFiles);
 

    //Items
    public delegate void ItemsErrorEventHandler(string ExceptionMessage);
    /// <summary>
    /// Gets one page of items per call, not the whole list.
    /// </summary>
    public delegate void ItemsReceivedEventHandler(PagedCollection<Item> itemsPage);

}
