/*
 * Page for key entry; its constructor only loads the markup.
 */
using System.Windows.Controls;

namespace Multi_product_Licensing.Views
{
    public partial class KeyEntryPage : Page
    {
        public KeyEntryPage()
        {
            InitializeComponent();
        }
    }
}
