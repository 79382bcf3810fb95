/*
 * Opens Help.xps read-only and exposes its fixed document sequence for a document viewer, giving
 * the view model the name "Help". The relative path is resolved against the current working
 * directory, and a missing file makes the constructor throw.
 */
using GalaSoft.MvvmLight;
using System.Windows.Xps.Packaging;
using System.Windows.Documents;
using System.IO;

namespace CertifGalvono.ViewModel
{
    public class SubHelpViewModel : ViewModelBase
    {
       
        

        IDocumentPaginatorSource _xpsDoc;
        public SubHelpViewModel()
            : base()
        {
            ViewModelBaseExtension.SetName(this, "Help");
            XpsDocument xpsDoc = new XpsDocument("Help.xps", FileAccess.Read);
            XpsDoc = xpsDoc.GetFixedDocumentSequence();

        }


        

        public IDocumentPaginatorSource XpsDoc
        {
            get
            {
                return _xpsDoc;
            }
            set
            {
                _xpsDoc = value;
                RaisePropertyChanged("XpsDoc");
            }
        }


    }
}
