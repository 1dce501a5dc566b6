using System;

namespace Multi_product_Licensing.Models
{
    /// <summary>
    /// One product entry from the license list reply. The numeric fields stay 0 when the entry or
    /// its decrypted payload is malformed.
    /// </summary>
    public class LicenseInfo
    {

		//Server response format nnnn-eeeeee, nnnn product name abbreviation, eeee encrypted data for installation
        //			Product abbreviation
        //			Concurrent or 0 if not
        //			# of available licenses for product
        //			# of installed licenses for product
        //			# of licenseses installed for product based on installation key 
        //			secret installation key for this product


        public string ProductAbbreviation { get; set; }

        public int Concurrent { get; set; }

        public int LicenseCount { get; set; }

        public int InstalledCount { get; set; }

        public int Installed { get; set; }

        public string InstalledId { get; set; }

        /// <summary>
        /// Throws if the abbreviation is not in Products.Descriptions, or if the constructor
        /// returned before setting it.
        /// </summary>
        public string Description
        {
            get
            {
                return Products.Descriptions[ProductAbbreviation];
            }
        }

        public bool Selected  { get; set; }

        public LicenseInfo(string info)
        {
            // Exactly one '-' is required; anything else leaves every property at its default.
            string[] encInfo = info.Split('-');
            if (encInfo.Length != 2)
                return;
            ProductAbbreviation = encInfo[0];
            // An abbreviation missing from Products.EncryptionKeys throws here. Products with an
            // empty key are kept but get no counts.
            string key = Products.EncryptionKeys[ProductAbbreviation];
            if (key.Length > 0) 
            {
                string decrypted = Rc4Encoder.Decrypt(encInfo[1], key);
                string[] values = decrypted.Split(';');
                // Field 0 is not read. Fields 1 to 4 are required, and int.Parse throws on
                // non-numeric text. Field 5 is optional.
                if (values.Length > 4)
                {
                    Concurrent = int.Parse(values[1]);
                    LicenseCount = int.Parse(values[2]);
                    InstalledCount = int.Parse(values[3]);
                    Installed = int.Parse(values[4]);
                    if (values.Length > 5)
                        InstalledId = values[5];
                    Selected = false;
                }
            }
        }
    }
}
