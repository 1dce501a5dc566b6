/*
 * Checks the model parsing: an RC4 round trip with a fixed hex result, the decoding of an
 * encrypted license record and the reading of maintenance dates.
 */
using Multi_product_Licensing.Models;
using System;
using Xunit;

namespace Multi_product_Licensing.Tests
{
    public class ModelsTests
    {
        [Fact]
        public void Rc4EncoderMatchesThePublishedVectorAndDecryptsBack()
        {
            Assert.Equal("BBF316E8D940AF0AD3", Rc4Encoder.Encrypt("Plaintext", "Key"));
            Assert.Equal("Plaintext", Rc4Encoder.Decrypt("BBF316E8D940AF0AD3", "Key"));
        }

        [Fact]
        public void LicenseInfoParsesARecordEncryptedWithTheProductsKey()
        {
            // A record is the abbreviation and a hyphen, then the hex of its semicolon-separated
            // fields encrypted with that product's key; the fields map in order to Concurrent,
            // LicenseCount, InstalledCount, Installed and InstalledId.
            string data = Rc4Encoder.Encrypt("PremPurch;2;5;3;1;INST-42", Products.EncryptionKeys["PremPurch"]);

            LicenseInfo info = new LicenseInfo("PremPurch-" + data);

            Assert.Equal("PremPurch", info.ProductAbbreviation);
            Assert.Equal(2, info.Concurrent);
            Assert.Equal(5, info.LicenseCount);
            Assert.Equal(3, info.InstalledCount);
            Assert.Equal(1, info.Installed);
            Assert.Equal("INST-42", info.InstalledId);
            // Description comes from the abbreviation, not from the record's fields.
            Assert.Equal("Dimension Premier (Purchased)", info.Description);
        }

        [Fact]
        public void MaintenanceExpirationReadsBothDates()
        {
            // After the hyphen come two dates split by a semicolon: 013125 reads as 31 January
            // 2025 and 020326 as 3 February 2026.
            MaintenanceExpiration expiration = new MaintenanceExpiration("PremPurch-013125;020326");

            Assert.Equal("PremPurch", expiration.ProductAbbreviation);
            Assert.Equal(new DateTime(2025, 1, 31), expiration.MaintenanceExpirationDate);
            Assert.Equal(new DateTime(2026, 2, 3), expiration.UninstallDate);
        }
    }
}
