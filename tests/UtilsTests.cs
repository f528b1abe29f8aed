/*
 * Tests the static helpers that map a library location to its display name and back, that work out
 * a location from a URI, and that format a date for a JSON filter.
 */
using System;
using EvnoTia.ARScan.Data.AccountRightDBLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AccountRightDBLib.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void LibraryLocationNamesAndTypesMapBothWays()
        {
            // Every enum value, llNone included, must survive a round trip through its name.
            foreach (enumLibraryLocation location in Enum.GetValues(typeof(enumLibraryLocation)))
                Assert.Equal(location, AccountRightDBUtils.GetLibraryLocationByName(AccountRightDBUtils.GetLibraryLocationNameByType(location)));
            Assert.Equal("[Network Libraries]", AccountRightDBUtils.GetLibraryLocationNameByType(enumLibraryLocation.llNetwork));
            // A name that matches no location gives llNone.
            Assert.Equal(enumLibraryLocation.llNone, AccountRightDBUtils.GetLibraryLocationByName("[my library]"));
        }

        [Theory]
        [InlineData("http://localhost:8080/accountright/0c4e7c4a-2f0c-4c1e-9f43-0b2a8b0f6e11", enumLibraryLocation.llLocal)]
        [InlineData("https://AR1.api.myob.com/accountright/0c4e7c4a-2f0c-4c1e-9f43-0b2a8b0f6e11", enumLibraryLocation.llCloud)]
        [InlineData("http://server01:8080/accountright/0c4e7c4a-2f0c-4c1e-9f43-0b2a8b0f6e11", enumLibraryLocation.llNetwork)]
        public void LibraryLocationOfAUri(string uri, enumLibraryLocation expected)
        {
            Assert.Equal(expected, AccountRightDBUtils.GetLibraryLocationByUri(new Uri(uri)));
        }

        [Fact]
        public void JsonDateTextIsTheDateInSingleQuotes()
        {
            // The time of day is dropped, and the date is written as year-month-day inside single
            // quotes.
            Assert.Equal("'2024-03-05'", AccountRightJsonUtils.DateTimeToJsonString(new DateTime(2024, 3, 5, 15, 20, 0)));
        }
    }
}
