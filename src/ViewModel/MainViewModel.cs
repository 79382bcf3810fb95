/*
 * Backs the main window: it keeps the displayed certificate list and one editable certificate,
 * Dipl, which the save, delete, new, print and check commands act on. Reads and writes go through
 * the IDataService given to the constructor, and the read-all and search commands refill the list
 * from it. Selecting a certificate goes through Messenger.Default: SendCertificate broadcasts it,
 * and the handler this instance registers at construction replaces Dipl with it. After a save or a
 * delete, NewCertificate resets Dipl but carries over fields F2 to F11.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

using System.Collections.ObjectModel;
using CertifGalvono.Model;
using System.Windows.Input;
using System.Windows;
using System.Linq;
using CertifGalvono.MessageInfrastructure;
using GalaSoft.MvvmLight.Messaging;
using System;

namespace CertifGalvono.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Data access for every read, create, update and delete; set once in the constructor.
        /// </summary>
        private IDataService _serviceProxy;
        /// <summary>
        /// Written only by SetCurrentTab.
        /// </summary>
        private int _CurrentTab;
        private ObservableCollection<Certificate> _Certificates;
        private ViewModelBase _currentViewModel;
        /// <summary>
        /// The certificate bound to the edit form; it is replaced, not cleared, when the form is
        /// reset.
        /// </summary>
        private Certificate _Dipl;
        private string _CertificateFio;

        public ObservableCollection<Certificate> Certificates
        {
            get { return _Certificates; }
            set
            {
                _Certificates = value;
                RaisePropertyChanged("Certificates");
            }
        }

        public Certificate Dipl
        {
            get { return _Dipl; }
            set
            {
                _Dipl = value;
                RaisePropertyChanged("Dipl");
            }
        }
        public string CertificateFio
        {
            get { return _CertificateFio; }
            set
            {
                _CertificateFio = value;
                RaisePropertyChanged("CertificateFio");
            }
        }

        public RelayCommand ReadAllCommand { get; set; }
        public RelayCommand<Certificate> SaveCommand { get; set; }
        public RelayCommand<Certificate> DeleteCommand { get; set; }
        public RelayCommand NewCommand { get; set; }
        public RelayCommand SearchCommand { get; set; }
        public RelayCommand<Certificate> SendCertificateCommand { get; set; }
        public RelayCommand HelpCommand { get; set; }
        public RelayCommand ParamsCommand { get; set; }
        public RelayCommand PrintCommand { get; set; }
        public RelayCommand CheckCommand { get; set; }
        public ICommand TabSelectionChangedCommand { get; set; }


        public MainViewModel(IDataService servPxy)
        {
            _serviceProxy = servPxy;
            Certificates = new ObservableCollection<Certificate>();
            Dipl = new Certificate();
            // The three date fields start at the current local time.
            Dipl.F8 = DateTime.Now;
            Dipl.F9 = DateTime.Now;
            Dipl.F11 = DateTime.Now;
            
            ReadAllCommand = new RelayCommand(GetCertificates);
            // Save's availability depends on Dipl, not on the command parameter.
            SaveCommand = new RelayCommand<Certificate>(SaveCertificate, CanSaveCertificate);
            DeleteCommand = new RelayCommand<Certificate>(DeleteCertificate, CanDeleteCertificate);
            NewCommand = new RelayCommand(NewCertificate, CanNewCertificate);
            SearchCommand = new RelayCommand(SearchCertificate);

            HelpCommand = new RelayCommand(Help);
            ParamsCommand = new RelayCommand(Params);
            PrintCommand = new RelayCommand(Print);
            CheckCommand = new RelayCommand(Check);
            
            SendCertificateCommand = new RelayCommand<Certificate>(SendCertificate);
            TabSelectionChangedCommand = new RelayCommand<object>(SetCurrentTab);

            // Registers the message handler last, after Dipl and the commands are set up.
            ReceiveCertificate();
        }

        /// <summary>
        /// The parameter must be a boxed int. Any other type fails the unboxing cast with
        /// InvalidCastException, and null fails with NullReferenceException.
        /// </summary>
        private void SetCurrentTab(object parameter)
        {
            this._CurrentTab = (int)parameter;
        }
        
        #region SaveCertificate

        /// <summary>
        /// Saving is allowed only while Dipl.F1 is non-empty. The argument is ignored.
        /// </summary>
        private bool CanSaveCertificate(Certificate arg)
        {
            return !string.IsNullOrEmpty(Dipl.F1);
        }
        #endregion
        
        #region NewCertificate

        /// <summary>
        /// New is enabled only once Dipl carries a nonzero Id.
        /// </summary>
        private bool CanNewCertificate()
        {
            return (Dipl.Id != 0);
        }

        /// <summary>
        /// Starts a fresh entry that keeps F2 to F11 from the current one, so consecutive
        /// certificates share those details. F1 and Id are not copied and take whatever a new
        /// Certificate holds.
        /// </summary>
        private void NewCertificate()
        {
            string _F2 = Dipl.F2;
            string _F3 = Dipl.F3;
            string _F4 = Dipl.F4;
            string _F5 = Dipl.F5;
            string _F6 = Dipl.F6;
            string _F7 = Dipl.F7;
            DateTime _F8 = Dipl.F8;
            DateTime _F9 = Dipl.F9;
            string _F10 = Dipl.F10;
            DateTime _F11 = Dipl.F11;

            // Assigning through the property raises PropertyChanged, so the form rebinds to the
            // new object.
            Dipl = new Certificate
            {
                F2 = _F2,
                F3 = _F3,
                F4 = _F4,
                F5 = _F5,
                F6 = _F6,
                F7 = _F7,
                F8 = _F8,
                F9 = _F9,
                F10 = _F10,
                F11 = _F11
            };
        }
        #endregion

        #region DeleteCertificate

        /// <summary>
        /// Uses the same nonzero Id rule as New.
        /// </summary>
        private bool CanDeleteCertificate(Certificate arg)
        {
            return (Dipl.Id != 0);
        }

        private void DeleteCertificate(Certificate obj)
        {
            // Answering No returns before anything changes.
            if (MessageBox.Show("Удалить?", "Потверждение", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            // A certificate with Id 0 is never sent to the service, but the form is still reset
            // below.
            if (obj.Id != 0)
            {
                _serviceProxy.DeleteCertificate(obj);
                Certificates.Remove(Dipl);

            }
            NewCertificate();
        }


        #endregion
        
        public ViewModelBase CurrentViewModel
        {
            get
            {
                return _currentViewModel;
            }
            set
            {
                // A same-reference assignment raises no notification.
                if (_currentViewModel == value)
                    return;

                _currentViewModel = value;
                RaisePropertyChanged("CurrentViewModel");
            }
        }






        #region GetCertificates

        private void GetCertificates()
        {
            // The using block restores the previous cursor even if the service call throws.
            using (new WpfWaitCursor())
            {
                // Clearing first means a failing service call leaves the list empty.
                Certificates.Clear();
                foreach (Certificate item in _serviceProxy.GetCertificates())
                {
                    Certificates.Add(item);
                }
                

            }
        }

        #endregion

        #region SaveCertificate

        private void SaveCertificate(Certificate dpl)
        {
            // Id 0 marks a certificate that is not stored yet. Any other Id means an update.
            if (dpl.Id == 0)
            {
                using (new WpfWaitCursor())
                {
                    // The Id returned by the service is written back onto the object.
                    dpl.Id = _serviceProxy.CreateCertificate(dpl);
                    // A returned Id of 0 is treated as a failed create, and nothing is added to
                    // the list.
                    if (dpl.Id != 0)
                    {
                        Certificates.Add(Dipl);
                    }

                }
            }
            else
            {
                _serviceProxy.UpdateCertificate(dpl);
            }
            // Both paths end by resetting the form to a new entry.
            NewCertificate();
            RaisePropertyChanged("Dipl");
        }

        #endregion

        #region SearchCertificate
        /// <summary>
        /// Keeps records whose F1 begins with CertificateFio. StartsWith(string) compares
        /// case-sensitively under the current culture, so "Iv" matches "Ivanov" but not "ivanov". A
        /// null or empty search text keeps every record with a non-null F1. Records with a null F1
        /// are always dropped.
        /// </summary>
        private void SearchCertificate()
        {
            Certificates.Clear();
            string fio = CertificateFio ?? string.Empty;
            foreach (Certificate item in _serviceProxy.GetCertificates().Where(e => e.F1 != null && e.F1.StartsWith(fio)))
            {
                Certificates.Add(item);
            }
            
        }
        #endregion

        #region SendCertificate
        /// <summary>
        /// A null selection is ignored. Because this instance registered for
        /// CertifMessageCommunicator, the message it sends also reaches its own handler, which
        /// loads dpl into Dipl.
        /// </summary>
        private void SendCertificate(Certificate dpl)
        {
            if (dpl != null)
            {
                Messenger.Default.Send(new CertifMessageCommunicator { Dpl = dpl });
            }
        }
        #endregion
        #region ReceiveCertificate

        private void ReceiveCertificate()
        {

            if (Dipl != null)
            {
                // Each received message replaces Dipl with the sent object itself, so later edits
                // change that same instance.
                Messenger.Default.Register<CertifMessageCommunicator>(this, (dpl) => {


                    Dipl = dpl.Dpl;
                });
            }
        }
        #endregion

        private void Help()
        {
            Dialog dialog = new Dialog(typeof(SubHelpViewModel));
            dialog.ShowDialog();
        }

        private void Params()
        {
            Dialog dialog = new Dialog(typeof(ParamsViewModel));
            dialog.ShowDialog();
        }

        private void Print()
        {
            // Print and Check both use the current Dipl, whether or not it has been saved.
            DocPDF docPdf = new DocPDF(Dipl);
            docPdf.Print();
        }

        private void Check()
        {
            DocPDF docPdf = new DocPDF(Dipl);
            docPdf.Check();
        }

    }
}
