using System;
using System.Windows;
using CertifGalvono.MessageInfrastructure;
using CertifGalvono.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace CertifGalvono
{
    /// <summary>
    /// A modal window that shows the view model of the given type through its data template and
    /// closes when that view model sends SwitchToMain.
    /// </summary>
    public partial class Dialog : Window
    {
        public Dialog(Type viewModelType)
        {
            InitializeComponent();
            ViewModelBase viewModel = (ViewModelBase)Activator.CreateInstance(viewModelType);
            Title = viewModel.DisplayName();
            Content = viewModel;
            Owner = Application.Current.MainWindow;
            Messenger.Default.Register<SimpleMessage>(this, message =>
            {
                if (message.Type == SimpleMessage.MessageType.SwitchToMain)
                {
                    Close();
                }
            });
            Closed += (sender, e) => Messenger.Default.Unregister<SimpleMessage>(this);
        }
    }
}
