/*
 * Checks that Exporter.PreProcessQuery swaps both {ts '...'} literals of a query for the two dates
 * passed to Dialogs.Dates, keeping the rest of the text unchanged.
 */
using System;
using Xunit;

namespace DravaFen.Tests
{
    public class ExporterTests
    {
        [Fact]
        public void PreProcessQueryPutsThePickedRangeIntoTheDateTokens()
        {
            string query = "SELECT * FROM Orders WHERE Orders.OrderDate>={ts '2003-03-30 00:00:00'} AND Orders.OrderDate<{ts '2004-03-30 00:00:00'} ORDER BY OrderID";
            // The first date lands in the >= bound, the second in the < bound.
            using (new Dialogs(Dialogs.Dates(new DateTime(2024, 1, 2), new DateTime(2024, 6, 30))))
            {
                Assert.Equal("SELECT * FROM Orders WHERE Orders.OrderDate>={ts '2024-01-02 00:00:00'} AND Orders.OrderDate<{ts '2024-06-30 00:00:00'} ORDER BY OrderID",
                    Exporter.PreProcessQuery(query));
            }
        }
    }
}
