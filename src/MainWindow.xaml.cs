/*
 * Navigation window that hosts the pages; its constructor only loads the markup.
 */
using System.Windows.Navigation;

namespace Multi_product_Licensing
{
    public partial class MainWindow : NavigationWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
