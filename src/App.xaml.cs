using System.Windows;

namespace Multi_product_Licensing
{
    public partial class App : Application
    {
    }
}
