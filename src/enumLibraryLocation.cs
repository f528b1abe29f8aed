/*
 * The values are explicit, so stored or cast integers keep their meaning.
 */
namespace EvnoTia.ARScan.Data.AccountRightDBLib
{
    public enum enumLibraryLocation
    {
        llNone = 0,
        llLocal = 1,
        llCloud = 2,
        llNetwork = 3,
        llAll = 4
    }
}
