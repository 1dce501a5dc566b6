/*
 * Backs the page where the user picks which licenses from a multi-product key stay installed on
 * this machine. Assigning Licenses ticks each license that already has a registry value, then
 * fetches maintenance expiry in the background. OnNext runs on a thread-pool thread and stores the
 * key and user name in the current user's registry. It then installs newly ticked Dimension and
 * Bridge licenses through the server plus encrypted registry records, renames existing ones when
 * the name changed, and uninstalls unticked ones. Each outcome goes into Actions, which the
 * success page shows after a dispatcher-posted navigation.
 */
using renlaVio.Common.Http;
using Microsoft.Win32;
using Multi_product_Licensing.Models;
using Multi_product_Licensing.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Windows;

namespace Multi_product_Licensing.ViewModels
{
    public class InstallationSelection : BaseNavigation
    {

        /// <summary>
        /// Registry paths under the current user where each installed license is a value named by
        /// its product abbreviation; IsInstalled reports whether that value exists.
        /// </summary>
        private const string BridgeRegistry = @"SOFTWARE\renlaVio\renlaVioBridge\License";
        private const string DimensionRegistry = @"SOFTWARE\renlaVio\License";
        private List<LicenseInfo> _licenses;
        /// <summary>
        /// Result lines gathered by OnNext and handed to the success page; the list is never
        /// cleared.
        /// </summary>
        private List<string> Actions = new List<string>();
        public List<LicenseInfo> Licenses { get => _licenses; set
            {
                _licenses = value;

                // A license starts ticked exactly when it is already installed, so leaving it as
                // it is causes no install or uninstall in OnNext.
                foreach (LicenseInfo info in _licenses)
                {
                    info.Selected = IsInstalled(info);
                }
                OnPropertyChanged(nameof(Licenses));
                OnPropertyChanged(nameof(IsConcurrent));

                // Expiry lookups go over the network, so they run on the thread pool and the
                // results are applied on the UI thread through the dispatcher.
                ThreadPool.QueueUserWorkItem(o =>
                {
                    // FirstOrDefault stops the lazy query at the first match, so only the first
                    // Dimension license and the first Bridge license are queried; a null result
                    // leaves the matching property unchanged.
                    MaintenanceExpiration dimLicense = _licenses.Where(l => l.Description.Contains("Dimension")).Select(l => Api.DimensionMaintenanceExpiration(l.InstalledId)).FirstOrDefault();
                    MaintenanceExpiration bridgeLicense = _licenses.Where(l => l.Description.Contains("Bridge")).Select(l => Api.BridgeMaintenanceExpiration(l.InstalledId)).FirstOrDefault();

                    App?.Dispatcher.BeginInvoke(new Action(() =>
                    { 
                        if (dimLicense != null)
                        {
                            DimensionMaintenanceExpiration = dimLicense;
                            OnPropertyChanged(nameof(DimensionMaintenanceExpiration));
                        }
                        if (bridgeLicense != null)
                        {
                            BridgeMaintenanceExpiration = bridgeLicense;
                            OnPropertyChanged(nameof(BridgeMaintenanceExpiration));
                        }
                    }));
                });
            } 
        }
        /// <summary>
        /// True when any license has a non-zero Concurrent value; the setter discards what it is
        /// given.
        /// </summary>
        public bool IsConcurrent { get => _licenses != null && _licenses.Any(l => l.Concurrent > 0); set { } }
        public string MultiProductKey { get; set; }
        public MaintenanceExpiration DimensionMaintenanceExpiration { get; set; }
        public MaintenanceExpiration BridgeMaintenanceExpiration { get; set; }


        private string _userName;
        public string UserName { 
            get => _userName; 
            // Leading whitespace is dropped and CanNext follows whether anything remains, so a
            // blank name becomes null; a null value leaves CanNext as it was.
            set
            {
                _userName = value;
                if (_userName != null)
                {
                    _userName = _userName.TrimStart();
                    CanNext = _userName.Length > 0;
                    if (!CanNext)
                        _userName = null;
                }
            }
        }

        public InstallationSelection()
        {
            // CreateSubKey opens the key or creates it if absent, so a first run reads a null
            // name.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\renlaVio");
            UserName = (string)key?.GetValue("Name");
        }

        private void UpdateUserName(LicenseInfo license)
        {
            // The site number sent must belong to the same product family as the license.
            string site = license.Description.Contains("Dimension") ? SiteId.Dimension() : SiteId.Bridge();
            bool updated = Api.UpdateUserName(license.InstalledId, site, UserName);

            if (updated)
                Actions.Add($"{license.Description} : Name Updated");
            else
                Actions.Add($"{license.Description} : Name Update Failed");
        }

        public override void OnNext(object parameter)
        {
            // Both buttons stay disabled while the background work runs; the page is left by
            // navigation instead of re-enabling them.
            CanNext = false;
            CanCancel = false;

            ThreadPool.QueueUserWorkItem(o =>
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\renlaVio");
                // The multi-product key is stored encrypted and hex-encoded; it is deleted again
                // below when no license is ticked.
                key?.SetValue("MultiProductKey", Rc4Encoder.Encrypt(MultiProductKey, "<rc4-key-01>"));
                bool updateUserName = false;
                string userName = (string)key?.GetValue("Name");
                // Existing installs are renamed on the server only when a previous name was stored
                // and differs from the current one; the new name is saved either way.
                if (userName != null && userName != UserName)
                {
                    updateUserName = true;
                }
                key?.SetValue("Name", UserName);
                int licensesSelected = 0;
                foreach (LicenseInfo info in Licenses.Where(l => l.Selected))
                {
                    bool actionPerformed = false;
                    licensesSelected++;
                    // Ticked licenses that already have a registry value are not reinstalled; they
                    // only get the name update.
                    if (IsInstalled(info))
                    {
                        if (updateUserName)
                            UpdateUserName(info);
                    }
                    else
                    {
                        if (info.Description.Contains("Dimension"))
                        {
                            string installCode = Api.DimensionInstallCode(info.InstalledId, UserName);
                            if (installCode.Length > 0)
                            {
                                // Example: ProSub with Concurrent 1 on site 43981 builds
                                // "PROS.C-43981", encrypts it with the ProSub key to hex H, and
                                // keeps "PROS-H" as the install code.
                                var baseDescr = Products.Abbreviations[info.ProductAbbreviation];
                                installCode = baseDescr;
                                if (info.Concurrent == 1)
                                    installCode += ".C";

                                installCode = installCode + "-" + SiteId.Dimension();
                                installCode = baseDescr + "-" + Rc4Encoder.Encrypt(installCode, Products.EncryptionKeys[info.ProductAbbreviation]);

                                // Twelve comma-separated fields: install date MMddyyyy,
                                // four-letter code, install code, installation id, site number,
                                // maintenance expiry yyMMdd, then fixed flags around the
                                // concurrent value; stored encrypted with the product key.
                                string installed = DateTime.Now.ToString("MMddyyyy") + ",";
                                installed += baseDescr + ",";
                                installed += installCode + ",";
                                installed += info.InstalledId + ",";
                                installed += SiteId.Dimension() + ",";
                                // Relies on DimensionMaintenanceExpiration having been set by the
                                // background lookup started in the Licenses setter before Next
                                // runs.
                                installed += DimensionMaintenanceExpiration.MaintenanceExpirationDate.ToString("yyMMdd") + ",";
                                installed += "0,";
                                installed += "0,";
                                installed += info.Concurrent + ",";
                                installed += "0,";
                                installed += "1,";
                                installed += "0";

                                key = Registry.CurrentUser.CreateSubKey(DimensionRegistry);
                                key?.SetValue(info.ProductAbbreviation, Rc4Encoder.Encrypt(installed, Products.EncryptionKeys[info.ProductAbbreviation]));

                                // A second, five-field record goes to the shared "Other" value, so
                                // after several Dimension installs only the last one processed
                                // remains there.
                                installed = DateTime.Now.ToString("MMddyyyy") + ",";
                                installed += "600,";
                                installed += DimensionMaintenanceExpiration.MaintenanceExpirationDate.ToString("yyMMdd") + ",";
                                installed += UserName + ",";
                                installed += baseDescr;
                                key?.SetValue("Other", Rc4Encoder.Encrypt(installed, Products.EncryptionKeys[info.ProductAbbreviation]));
                                actionPerformed = true;
                                Actions.Add($"{info.Description} : Installed");
                            }
                            else
                                Actions.Add($"{info.Description} : Install Failed");
                        }
                        else if (info.Description.Contains("Bridge"))
                        {
                            string installCode = Api.BridgeInstallCode(info.InstalledId, UserName);
                            if (installCode.Length > 0)
                            {
                                // The Bridge install code arrives encrypted; its ';'-separated
                                // fields give the update date at index 4 and the value at index 3
                                // used below.
                                string[] strData = Rc4Encoder.Decrypt(installCode, "<rc4-key-02>").Split(';');
                                string otherData = string.Empty;
                                key = Registry.CurrentUser.CreateSubKey(BridgeRegistry);
                                if (key != null)
                                {
                                    // The fourth field of any existing "Other" record is carried
                                    // over; a missing, undecryptable or short record leaves it
                                    // empty because the exception is swallowed.
                                    var other = key?.GetValue("Other");
                                    if (other != null)
                                    {
                                        try
                                        {
                                            var decrypt = Rc4Encoder.Decrypt(other.ToString(), "<rc4-key-02>").Split(';');
                                            if (decrypt != null)
                                            {
                                                otherData = decrypt[3];
                                            }
                                        }
                                        catch 
                                        { }
                                    }
                                }

                                // Five ';'-separated fields: a fixed 600, the update date, the
                                // user name, the carried-over value and 0, encrypted with the
                                // fixed Bridge key.
                                string installData = "600;";
                                string lastUpdate = string.Empty;
                                if (strData.Length > 4)
                                {
                                    // Same widening of MMddyy to MMdd20yy that
                                    // MaintenanceExpiration uses.
                                    lastUpdate = strData[4].Insert(4, "20");
                                }
                                installData += $"{lastUpdate};";
                                installData += $"{UserName};";
                                installData += $"{otherData};";
                                installData += "0";

                                key?.SetValue(info.ProductAbbreviation, Rc4Encoder.Encrypt(installData, "<rc4-key-02>"));
                                key?.SetValue("Other", Rc4Encoder.Encrypt(installData, "<rc4-key-02>"));

                                // The full per-product record, ending in a ';', replaces the value
                                // just written under the same name and is encrypted with the
                                // product's own key.
                                installData = info.ProductAbbreviation + ";";
                                installData += installCode + ";";
                                installData += info.InstalledId + ";";
                                installData += SiteId.Bridge() + ";";
                                installData += $"{lastUpdate};";
                                installData += "0;";
                                installData += $"{DateTime.Now.ToString("MMddyyyy")};";
                                installData += $"{info.Concurrent};";
                                // When the decrypted install code has too few fields, this field
                                // falls back to 0.
                                if (strData.Length > 3)
                                    installData += $"{strData[3]};";
                                else
                                    installData += "0;";
                                installData += "0;0;";

                                key?.SetValue(info.ProductAbbreviation, Rc4Encoder.Encrypt(installData, Products.EncryptionKeys[info.ProductAbbreviation]));
                                if (!actionPerformed)
                                    Actions.Add($"{info.Description} : Installed");
                            }
                            else
                                Actions.Add($"{info.Description} : Install Failed");
                        }
                    }
                }
                // Unticked licenses are uninstalled only if they have a registry value, and that
                // value is deleted only after the server confirms.
                foreach (LicenseInfo info in Licenses.Where(l => !l.Selected))
                {
                    if (IsInstalled(info)) //if unticked and currently installed - ok to uninstall
                    {
                        if (info.Description.Contains("Dimension"))
                        {
                            bool uninstalled = Api.UninstallDimension(info.InstalledId);
                            if (uninstalled)
                            {
                                key = Registry.CurrentUser.CreateSubKey(DimensionRegistry);
                                // DeleteValue throws when the value is absent, which IsInstalled
                                // has just ruled out.
                                key?.DeleteValue(info.ProductAbbreviation);
                                Actions.Add($"{info.Description} : Uninstalled");
                            }
                            else
                                Actions.Add($"{info.Description} : Uninstall Failed");
                        }
                        else if (info.Description.Contains("Bridge"))
                        {
                            bool uninstalled = Api.UninstallBridge(info.InstalledId);
                            if (uninstalled)
                            {
                                key = Registry.CurrentUser.CreateSubKey(BridgeRegistry);
                                key?.DeleteValue(info.ProductAbbreviation);
                                Actions.Add($"{info.Description} : Uninstalled");
                            }
                            else
                                Actions.Add($"{info.Description} : Uninstall Failed");
                        }
                    }
                }
                // The success page is told nothing changed only when no line was recorded; failed
                // operations also count as actions.
                bool licenseModified = true;
                if (Actions.Count == 0)
                {
                    licenseModified = false;
                    Actions.Add("No actions performed");
                }
                // With no license ticked, the multi-product key written at the start is removed.
                if (licensesSelected == 0)
                {
                    key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\renlaVio");
                    key?.DeleteValue("MultiProductKey");
                }

                // Navigation has to happen on the UI thread, so it is posted through the
                // dispatcher.
                App?.Dispatcher.BeginInvoke(new Action(() =>
                { 
                    App?.Navigate(new InstallationSuccessPage(Actions, licenseModified));
                }));
            });
        }

        /// <summary>
        /// Routes by description text like the rest of this class, and products matching neither
        /// family count as not installed; CreateSubKey creates the registry key if it does not
        /// exist.
        /// </summary>
        bool IsInstalled(LicenseInfo license)
        {
            if (license.Description.Contains("Dimension"))
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey(DimensionRegistry);
                return key?.GetValue(license.ProductAbbreviation) != null;
            }
            else if (license.Description.Contains("Bridge"))
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey(BridgeRegistry);
                return key?.GetValue(license.ProductAbbreviation) != null;
            }

            return false;
        }

        public override void OnCancel(object parameter)
        {
            App?.Close();
        }
    }
}
