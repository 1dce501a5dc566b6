/*
 * Holds the result lines from the installation run for display, raising a change notification when
 * replaced, and closes the application when dismissed.
 */
using System.Collections.Generic;

namespace Multi_product_Licensing.ViewModels
{
    public class InstallationSuccess : BaseNavigation
    {
        private List<string> _actions;
        public List<string> Actions { get => _actions; set{ _actions = value; OnPropertyChanged(nameof(Actions)); } }

        public override void OnClose(object parameter)
        {
            App?.Close();
        }
    }
}
