/*
 * Builds query URLs against a licensing server, sends each through a DataStream and turns the text
 * reply into licenses, maintenance expiry records, install codes or success flags. Every method
 * adds this machine's site number from SiteId, strips newlines, trims the reply and reads a status
 * character. Endpoints under License read it from the first character. Endpoints under Bridge read
 * it from index 9 and skip a ten-character prefix. A '1' there means success; failures give null,
 * an empty string or false instead of exceptions raised here.
 */
using renlaVio.Common.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Multi_product_Licensing.Models
{
    public static class Api
    {

        /// <summary>
        /// Root of every request URL; the environment variable overrides the built-in default, and
        /// paths such as License/... are appended directly, so the root must end with a slash.
        /// </summary>
        static string m_strUrlRoot = Environment.GetEnvironmentVariable("LICENSING_URL_ROOT") ?? "https://licensing.example/";
        /// <summary>
        /// Appended only by MultLicInfoGet.
        /// </summary>
        static string m_strUrlVersion = "version=2";

        /// <summary>
        /// Returns one LicenseInfo per entry on success and null on any failure, with the reason in
        /// errorMsg; errorMsg is also set, alongside an empty list, when the server reports success
        /// but lists nothing.
        /// </summary>
        public static List<LicenseInfo> MultLicInfoGet(string key, ref string errorMsg)
        {
            string urlCmd;
            List<LicenseInfo> licenses = new List<LicenseInfo>();
            urlCmd = m_strUrlRoot + "License/MultLicInfoGet.php";
            urlCmd += $"?Key={key}";

            urlCmd += $"&SiteDim={SiteId.Dimension()}";
            urlCmd += $"&SiteBridge={SiteId.Bridge()}";
            urlCmd += "&" + m_strUrlVersion;

            DataStream request = new DataStream(urlCmd);
            request.IgnoreSentinelNotFound = true;
            if (request.ErrorPending() == false)
			{
                string strData = request.DataReceived;
                // Newlines are removed before the status check, so the split below in effect
                // separates entries only on ';'.
                strData = strData.Replace("\n", "");
                strData = strData.Trim();
                if (strData.Length > 0)
                {
                    // The first character is the status: '1' is success, anything else is an error
                    // whose remaining text, if any, becomes the message.
                    switch(strData[0])
					{
                        //success
                        case '1':
							strData = strData.Remove(0, 1);
                            if (strData.Length > 0)
							{
                                // Example: the reply "1ProSub-A1B2;AddFtp-C3D4" becomes the
                                // entries "ProSub-A1B2" and "AddFtp-C3D4", each parsed by
                                // LicenseInfo.
                                string[] strLines = strData.Split(new char[] { '\n', ';' });

                                licenses.AddRange(strLines.Select(s => new LicenseInfo(s)));
							}
                            else
                            {
                                errorMsg = "Server cannot find any licenses for key!";
                            }
                            break;
                        //error
                        default:
							strData = strData.Remove(0,1);
							licenses = null;
                            if (strData.Length > 0)
							{
                                errorMsg = $"Server reported an error - {strData}";
							}
                            else
							{
                                errorMsg = "Server cannot find key!";
							}
                            break;
					}
                }
                else
                {
                    licenses = null;
                    errorMsg = "Server returned no data!";
                }
			}
            else
			{
                licenses = null;
                errorMsg = request.ErrorMessage();
                // An empty transport error still yields a message, so errorMsg is non-empty
                // whenever null is returned.
                if (errorMsg.Length == 0)
                    errorMsg = "Unknown error retrieving key!";
			}
            return licenses;
        }

        /// <summary>
        /// Returns null unless the reply is longer than three characters and starts with '1'; the
        /// status and the character after it are dropped before MaintenanceExpiration parses the
        /// rest.
        /// </summary>
        public static MaintenanceExpiration DimensionMaintenanceExpiration(string instId)
        {
            MaintenanceExpiration dimLicense = null;
            string urlCmd = m_strUrlRoot + "License/MntExpCheck3.php";
            urlCmd += $"?InstID={instId}";
            urlCmd += $"&SiteDim={SiteId.Dimension()}";

            DataStream request = new DataStream(urlCmd);
            request.IgnoreSentinelNotFound = true;
            if (request.ErrorPending() == false)
            {
                string strData = request.DataReceived;
                strData = strData.Replace("\n", "");
                strData = strData.Trim();
                if (strData.Length > 3 && strData[0] == '1')
                {
                    strData = strData.Remove(0, 2);
                    dimLicense = new MaintenanceExpiration(strData);
                }
            }

            return dimLicense;
        }

        /// <summary>
        /// The status is at index 9; only the text after the first ten characters is parsed, and a
        /// reply of ten characters or fewer gives null.
        /// </summary>
        public static MaintenanceExpiration BridgeMaintenanceExpiration(string instId)
        {
            MaintenanceExpiration license = null;
            string urlCmd = m_strUrlRoot + "Bridge/MntExpCheck.php";
            urlCmd += $"?site={SiteId.Bridge()}";
            urlCmd += $"&instid={instId}";

            DataStream request = new DataStream(urlCmd);
            request.IgnoreSentinelNotFound = true;
            if (request.ErrorPending() == false)
            {
                string strData = request.DataReceived;
                strData = strData.Replace("\n", "");
                strData = strData.Trim();
                if (strData.Length > 9 && strData[9] == '1')
                {
                    strData = strData.Remove(0, 10);
                    license = new MaintenanceExpiration(strData);
                }
            }

            return license;
        }

        /// <summary>
        /// On success returns the text after the status character, hex-decoded and decrypted with
        /// the fixed key by Rc4Encoder.Decrypt; any failure returns an empty string, which callers
        /// test through Length.
        /// </summary>
        public static string DimensionInstallCode(string key, string userName)
        {
            string strApiReturn = "";
            string urlCmd = m_strUrlRoot + "License/DirectExec4.php";
            urlCmd += $"?InstID={key}";
            urlCmd += $"&SiteID={SiteId.Dimension()}";
            // The user name is trimmed and URL-encoded; the key and site values are appended as
            // they are.
            if (userName != null)
                userName = userName.Trim();
            urlCmd += "&User=" + WebUtility.UrlEncode(userName);

            DataStream request = new DataStream(urlCmd);
            request.IgnoreSentinelNotFound = true;
            if (request.ErrorPending() == false)
            {
                string strData = request.DataReceived;
                strData = strData.Replace("\n", "");
                strData = strData.Trim();
                if (strData.Length > 0 && strData[0] == '1')
                {
                    strData = strData.Remove(0, 1);
                    strApiReturn = Rc4Encoder.Decrypt(strData, "<rc4-key-01>");
               }

            }
            return strApiReturn;
        }

        /// <summary>
        /// Returns the install code still hex-encoded and encrypted, as the text after the
        /// ten-character prefix, and InstallationSelection decrypts it itself; needs more than ten
        /// characters with '1' at index 9, otherwise returns an empty string.
        /// </summary>
        public static string BridgeInstallCode(string key, string userName)
        {
            string strApiReturn = "";
            string urlCmd = m_strUrlRoot + "Bridge/LicInstall.php";
            urlCmd += $"?site={SiteId.Bridge()}";
            urlCmd += $"&instid={key}";
            urlCmd += "&user=" + WebUtility.UrlEncode(userName);

            DataStream request = new DataStream(urlCmd);
            request.IgnoreSentinelNotFound = true;
            if (request.ErrorPending() == false)
            {
                string strData = request.DataReceived;
                strData = strData.Replace("\n", "");
                strData = strData.Trim();
                if (strData.Length > 10 && strData[9] == '1')
                {
                    strApiReturn = strData.Remove(0, 10);
                    string strDecrypted = Rc4Encoder.Decrypt(strApiReturn, "<rc4-key-02>");
                }

            }
            return strApiReturn;
        }

        /// <summary>
        /// True only when a reply longer than ten characters has '1' at index 9; a transport error
        /// or any other reply gives false.
        /// </summary>
        public static bool UninstallBridge(string key)
        {
            bool uninstalled = false;
            string urlCmd = m_strUrlRoot + "Bridge/LicUninstall.php";
            urlCmd += $"?site={SiteId.Bridge()}";
            urlCmd += $"&instid={key}";

            DataStream request = new DataStream(urlCmd);
            request.IgnoreSentinelNotFound = true;
            if (request.ErrorPending() == false)
            {
                string strData = request.DataReceived;
                strData = strData.Replace("\n", "");
                strData = strData.Trim();
                uninstalled = strData.Length > 10 && strData[9] == '1';

            }
            return uninstalled;
        }

        /// <summary>
        /// True only when the reply starts with '1'; callers delete the local registry value only
        /// in that case.
        /// </summary>
        public static bool UninstallDimension(string key)
        {
            bool uninstalled = false;
            string urlCmd = m_strUrlRoot + "License/UninstallSet2.php";
            urlCmd += $"?InstID={key}";
            urlCmd += $"&SiteID={SiteId.Dimension()}";

            DataStream request = new DataStream(urlCmd);
            request.IgnoreSentinelNotFound = true;
            if (request.ErrorPending() == false)
            {
                string strData = request.DataReceived;
                strData = strData.Replace("\n", "");
                strData = strData.Trim();
                uninstalled = strData.Length > 0 && strData[0] == '1';
            }
            return uninstalled;
        }

        /// <summary>
        /// The caller supplies the site number, Dimension or Bridge, to match the license's product
        /// family; true only when the reply starts with '1'.
        /// </summary>
        public static bool UpdateUserName(string key, string site, string userName)
        {
            bool result = false;
            string urlCmd = m_strUrlRoot + "License/LicNameChg.php";
            urlCmd += $"?InstID={key}";

            urlCmd += $"&SiteID={site}";

            urlCmd += "&User=" + WebUtility.UrlEncode(userName);

            DataStream request = new DataStream(urlCmd);
            request.IgnoreSentinelNotFound = true;
            if (request.ErrorPending() == false)
            {
                string strData = request.DataReceived;
                strData = strData.Replace("\n", "");
                strData = strData.Trim();
                result = strData.Length > 0 && strData[0] == '1';
            }
            return result;
        }
    }
}
