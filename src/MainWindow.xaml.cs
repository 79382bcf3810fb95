/*
 * Main window code-behind whose constructor only loads its XAML.
 */
using System.Windows;

namespace CertifGalvono
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
