using System.Windows;

namespace CertifGalvono
{
    public partial class App : Application
    {
    }
}
