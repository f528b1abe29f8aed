/*
 * Converts library locations between enum values and display labels, and sorts an API address into
 * local, online or network. The same label constants serve both directions, so changing one keeps
 * round trips matching. Address sorting compares the address against the two known base URLs.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace EvnoTia.ARScan.Data.AccountRightDBLib
{
    public class AccountRightDBUtils
    {
        /// <summary>
        /// GetLibraryLocationByUri looks for these two URLs as substrings of a lowercased address,
        /// so they must stay lowercase.
        /// </summary>
        public const string LocalApiUrl = "http://localhost:8080/accountright";
        public const string CloudApiUrl = "https://ar1.api.myob.com/accountright";
        public const string RedirectUrl = "http://desktop";

        private const string cflNoneText = "[None]";
        private const string cflLocalText = "[My Library]";
        private const string cflCloudText = "[Online]";
        private const string cflNetworkText = "[Network Libraries]";
        private const string cflAllText = "[All]";

        public static string GetLibraryLocationNameByType(enumLibraryLocation CompanyFileLocation)
        {
            switch (CompanyFileLocation)
            {
                case enumLibraryLocation.llNone:
                    return cflNoneText;
                case enumLibraryLocation.llLocal:
                    return cflLocalText;
                case enumLibraryLocation.llCloud:
                    return cflCloudText;
                case enumLibraryLocation.llNetwork:
                    return cflNetworkText;
                case enumLibraryLocation.llAll:
                    return cflAllText;
                // This is reached only by a value outside the five declared, such as an integer 7
                // cast to the enum. It shows a dialog and returns an empty string.
                default:
                    MessageBox.Show("Invalid Library Location Type", "Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    return "";
            }
        }

        public static enumLibraryLocation GetLibraryLocationByName(string LibraryLocationName)
        {
            // Matching is exact and case-sensitive. Any other text, including "[all]" in lower
            // case or null, falls to the default and gives llNone.
            switch (LibraryLocationName)
            {
                case cflNoneText:
                    return enumLibraryLocation.llNone;
                case cflLocalText:
                    return enumLibraryLocation.llLocal;
                case cflCloudText:
                    return enumLibraryLocation.llCloud;
                case cflNetworkText:
                    return enumLibraryLocation.llNetwork;
                case cflAllText:
                    return enumLibraryLocation.llAll;
                default:
                    return enumLibraryLocation.llNone;
            }
        }

        public static enumLibraryLocation GetLibraryLocationByUri(Uri TheUri)
        {
            if (TheUri.GetLeftPart(UriPartial.Path).ToLower().Contains(AccountRightDBUtils.LocalApiUrl))
            {
                return enumLibraryLocation.llLocal;
            }
            else if (TheUri.GetLeftPart(UriPartial.Path).ToLower().Contains(AccountRightDBUtils.CloudApiUrl))
            {
                return enumLibraryLocation.llCloud;
            }
            return enumLibraryLocation.llNetwork;
        }
    }
}
