/*
 * Holds three lookup tables keyed by the product names the server sends: display descriptions,
 * four-letter codes used when building Dimension install codes, and per-product keys passed to
 * Rc4Encoder. The static constructor fills them once, and LicenseInfo and InstallationSelection
 * read them. A name missing from a table makes the dictionary indexer throw KeyNotFoundException.
 */
using System.Collections.Generic;

namespace Multi_product_Licensing.Models
{
    public static class Products
    {
        /// <summary>
        /// Descriptions also decide routing: InstallationSelection treats a license as Dimension
        /// when its description contains "Dimension" and as Bridge when it contains "Bridge". The
        /// add-on and manager entries match neither, so that class never installs or uninstalls
        /// them.
        /// </summary>
        public static Dictionary<string, string> Descriptions;
        public static Dictionary<string, string> EncryptionKeys;

        public static Dictionary<string, string> Abbreviations;

        static Products() 
        {
            Descriptions = new Dictionary<string, string>
            {
                { "AddDwgCmp", "Drawing Compare Add-on" },
                { "AddExcel", "Excel Add-on" },
                { "AddExt", "Extensions Add-on" },
                { "AddFtp", "FTP Connect" },
                { "AddImport", "Drawing Import Add-on" },
                { "AddPSrch", "Pattern Search Add-on" },
                { "AdvPurch", "Dimension Advanced (Purchased)" },
                { "AdvSub", "Dimension Advanced (Subscription)" },
                { "CCManager", "Unlimited License Manager" },
                { "CCMgrSngl", "Single License Manager" },
                { "ClntSrvr", "Client/Server" },
                { "PlusPurch", "Dimension Pro-Plus (Purchased)" },
                { "PlusSub", "Dimension Pro-Plus (Subscription)" },
                { "PremPurch", "Dimension Premier (Purchased)" },
                { "PremSub", "Dimension Premier (Subscription)" },
                { "ProPurch", "Dimension Pro (Purchased)" },
                { "ProSub", "Dimension Pro (Subscription)" },
                { "SBSage", "Bridge for Sage" },
                { "BridgeNW", "Bridge Navisworks Addon" },
            };
            // Only the eight Dimension editions and the six add-ons have codes; the Dimension
            // install path indexes this table, and the Bridge path does not use it.
            Abbreviations = new Dictionary<string, string>
            {
                //4 character abbreviations used for installation sequence
                { "PremPurch", "PRMP" },
                { "PremSub", "PRMS" },
                { "ProPurch", "PROP" },
                { "ProSub", "PROS" },
                { "PlusPurch", "PLSP" },
                { "PlusSub", "PLSS" },
                { "AdvPurch", "ADVP" },
                { "AdvSub", "ADVS" },
                { "AddExcel", "ADXL" },
                { "AddExt", "ADEX" },
                { "AddDwgCmp", "ADDC" },
                { "AddFtp", "ADFT" },
                { "AddImport", "ADIM" },
                { "AddPSrch", "ADPS" },
            };
            // These keys decrypt each product's license text in LicenseInfo and encrypt the
            // registry records written by InstallationSelection.
            EncryptionKeys = new Dictionary<string, string>
            {
                { "AddDwgCmp", "<rc4-key-03>" },
                { "AddExcel", "<rc4-key-04>" },
                { "AddExt", "<rc4-key-05>" },
                { "AddFtp", "<rc4-key-06>" },
                { "AddImport", "<rc4-key-07>" },
                { "AddPSrch", "<rc4-key-08>" },
                { "AdvPurch", "<rc4-key-09>" },
                { "AdvSub", "<rc4-key-10>" },
                { "CCManager", "" },
                { "CCMgrSngl", "" },
                { "ClntSrvr", "" },
                { "PlusPurch", "<rc4-key-11>" },
                { "PlusSub", "<rc4-key-12>" },
                { "PremPurch", "<rc4-key-01>" },
                { "PremSub", "<rc4-key-13>" },
                { "ProPurch", "<rc4-key-14>" },
                { "ProSub", "<rc4-key-15>" },
                { "SBSage", "<rc4-key-16>" },
                { "BridgeNW", "<rc4-key-17>" },
                { "Other", "<rc4-key-13>" }
            };
        }
    }
}
