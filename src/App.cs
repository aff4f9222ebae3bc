using System.Windows;

namespace POSRunAsAdminRemover {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
    }
}
