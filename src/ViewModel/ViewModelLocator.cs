/*
 * Registers IDataService as DataService and MainViewModel with SimpleIoc in the static
 * constructor, before any instance is used. Main resolves through the service locator, and
 * SimpleIoc returns the same cached MainViewModel on every read.
 */
using CertifGalvono.ViewModel;
using CertifGalvono.Model;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace CertifGalvono.ViewModel
{
    public class ViewModelLocator
    {
       
        static ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<IDataService, DataService>();
            SimpleIoc.Default.Register<MainViewModel>();
        }
        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
      
    }
}
