/*
 * Parses an expiry reply of the form product-date;date into a product abbreviation and two dates;
 * a parse failure is swallowed, so any date not yet parsed keeps DateTime.MinValue.
 */
using System;
using System.Globalization;

namespace Multi_product_Licensing.Models
{
    public class MaintenanceExpiration
    {
        public string ProductAbbreviation { get; set; }

        public DateTime MaintenanceExpirationDate { get; set; }

        public DateTime UninstallDate { get; set; }

        public MaintenanceExpiration(string expiration)
        {
            char[] separators = new char[] { '-', ';' };
            var items = expiration.Split(separators);
            if (items.Length > 2)
            {
                ProductAbbreviation = items[0];
                try
                {
                    // Dates arrive as six-digit MMddyy; inserting "20" at index 4 widens them to
                    // MMdd20yy to fit the MMddyyyy pattern.
                    items[1] = items[1].Insert(4, "20");
                    MaintenanceExpirationDate = DateTime.ParseExact(items[1], "MMddyyyy", CultureInfo.CurrentCulture);

                    items[2] = items[2].Insert(4, "20");
                    UninstallDate = DateTime.ParseExact(items[2], "MMddyyyy", CultureInfo.CurrentCulture);
                }
                catch
                { }
            }
        }
    }
}
