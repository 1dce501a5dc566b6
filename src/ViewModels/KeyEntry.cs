/*
 * Collects a multi-product key and looks up its licenses on a pool thread; on success it moves to
 * the installation selection page with them.
 */
using Multi_product_Licensing.Models;
using Multi_product_Licensing.Views;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Multi_product_Licensing.ViewModels
{
    public class KeyEntry : BaseNavigation
    {
        private string _key;
        private string _errorMessage;

        /// <summary>
        /// Any non-blank key enables Next, and a null or whitespace-only key disables it.
        /// </summary>
        public string Key { get => _key; set { _key = value; CanNext = !string.IsNullOrWhiteSpace(value); } }
        public string ErrorMessage { get => _errorMessage; set { _errorMessage = value; OnPropertyChanged(nameof(ErrorMessage)); } }

        public override void OnNext(object parameter)
        {
            // Next is switched off and the old error cleared before the lookup, so a second click
            // isn't offered while it runs; Key is copied so the worker uses the value as of the
            // click.
            CanNext = false;
            ErrorMessage = null;
            string key = Key;

            ThreadPool.QueueUserWorkItem(o =>
            {
                string errorMsg = null;
                List<LicenseInfo> licenses = Api.MultLicInfoGet(key, ref errorMsg);

                // The result is applied on the window's dispatcher because ErrorMessage and
                // navigation touch the UI. A non-empty error message alone decides failure and
                // re-enables Next for another try.
                App?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!string.IsNullOrEmpty(errorMsg))
                    {
                        ErrorMessage = errorMsg;
                        CanNext = true;
                    }
                    else
                        App?.Navigate(new InstallationSelectionPage(licenses, key));
                }));
            });
        }

        public override void OnCancel(object parameter)
        {
            // Cancel closes the whole window.
            App?.Close();
        }
    }
}
