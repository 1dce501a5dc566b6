/*
 * Page that lists the actions passed in and shows the license-modified note only when the caller
 * says the license changed; otherwise the note keeps its markup visibility.
 */
using Multi_product_Licensing.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Multi_product_Licensing.Views
{
    public partial class InstallationSuccessPage : Page
    {
        public InstallationSuccessPage(List<string> actions, bool licenseModified)
        {
            InitializeComponent();
            DataContext = new InstallationSuccess { Actions = actions };
            if (licenseModified)
                LicenseModifiedNote.Visibility = Visibility.Visible;
        }
    }
}
