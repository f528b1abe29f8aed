/*
 * Pairs a payment method's display name with its record UID.
 */
using System;

namespace EvnoTia.ARScan.Data.AccountRightDBLib
{
    public class ARScanPaymentMethod
    {
        public Guid UID { get; set; }
        public string Name { get; set; }
    }
}
