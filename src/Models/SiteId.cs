/*
 * Derives this machine's site numbers from the volume serial number of drive C, read through the
 * Win32 GetVolumeInformation call; the two product families take different bit widths of the same
 * serial.
 */
using System.Runtime.InteropServices;

namespace Multi_product_Licensing.Models
{
    static public class SiteId
    {

        [DllImport("kernel32.dll")]
        static extern long GetVolumeInformation(
            string pathName,
            System.Text.StringBuilder volumeNameBuffer,
            uint volumeNameSize,
            ref uint volumeSerialNumber,
            ref uint maximumComponentLength,
            ref uint fileSystemFlags,
            System.Text.StringBuilder fileSystemNameBuffer,
            uint fileSystemNameSize);

        //return HD serial number of drive C
        static private uint DriveSerialNumber()
        {
            // Stays 0 if the call throws, so both site numbers then become "0".
            uint hdserial = 0;
            uint maxComponentLength = 0;
            System.Text.StringBuilder volName = new System.Text.StringBuilder(256);
            uint fileSystemFlags = 0;
            System.Text.StringBuilder sysName = new System.Text.StringBuilder(256);
            try
            {
                GetVolumeInformation(@"C:\", volName, (uint)volName.Capacity, ref hdserial, ref maxComponentLength, ref fileSystemFlags, sysName, (uint)sysName.Capacity);
            }
            catch
            {
            }

            return hdserial;
        }

        static public string Dimension()
        {
            uint hdSerial = DriveSerialNumber();
            // Keeps the low 16 bits: a serial of 0x1234ABCD gives 0xABCD, sent as "43981".
            uint hdSerial2 = 0xFFFF & hdSerial;
            return hdSerial2.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        static public string Bridge()
        {
            uint hdSerial = DriveSerialNumber();
            uint dwSite;
            // Keeps the low 12 bits: the same serial 0x1234ABCD gives 0xBCD, sent as "3021".
            dwSite = 0xFFF & hdSerial;
            return dwSite.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
