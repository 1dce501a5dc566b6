/*
 * Page that receives the license list and key from the key entry step and binds to an
 * InstallationSelection view model built from them.
 */
using Multi_product_Licensing.Models;
using Multi_product_Licensing.ViewModels;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Multi_product_Licensing.Views
{
    public partial class InstallationSelectionPage : Page
    {
        public InstallationSelectionPage(List<LicenseInfo> licenses, string multiProductKey)
        {
            InitializeComponent();
            DataContext = new InstallationSelection { MultiProductKey = multiProductKey, Licenses = licenses };
        }
    }
}
