/*
 * Backs the settings dialog. Every property reads and writes one ISettingsModel that
 * SettingsModelBuilder supplies when the instance is created, and each setter raises
 * PropertyChanged only when the value actually changes. OK saves the model and then sends a
 * SwitchToMain message. Cancel sends the same message without saving. OK is enabled only while the
 * model reports Modified. The font choice is limited to three families built in the constructor.
 */
using System;
using System.Collections.Generic;
using CertifGalvono.MessageInfrastructure;
using CertifGalvono.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Input;
using System.Windows.Media;



namespace CertifGalvono.ViewModel
{
    public class ParamsViewModel : ViewModelBase

    {
        
        /// <summary>
        /// The field initializer runs before the constructor, so each instance starts with its own
        /// settings object.
        /// </summary>
        private readonly ISettingsModel _settings = SettingsModelBuilder.GetNewSettings();
        /// <summary>
        /// Holds the font families offered for selection.
        /// </summary>
        private List<FontFamily> _TTFnames;

        public ICommand OK { get; private set; }
        public ICommand Cancel { get; private set; }
        public ICommand SelectFontCommand { get; private set; }
        public ICommand Settings { get; private set; }
        public ICommand ComboSelectionChangedCommand { get; private set; }

        /// <summary>
        /// SetName gives this view model its dialog title.
        /// </summary>
        public ParamsViewModel()
        :base()
        {
            // The name set here becomes the dialog title through DisplayName.
            ViewModelBaseExtension.SetName(this, "Параметры");
            // The list is filled here, before any binding reads it; its setter raises no
            // notification.
            TTFnames = new List<FontFamily>();
            TTFnames.Add(new FontFamily("Times New Roman"));
            TTFnames.Add(new FontFamily("Arial"));
            TTFnames.Add(new FontFamily("Courier New"));
            // This RelayCommand comes from the CommandWpf namespace, so WPF's CommandManager
            // rechecks CanOkExecute and OK follows the model's Modified flag.
            OK = new RelayCommand(() => this.OkExecute(), () => this.CanOkExecute());
            Cancel = new RelayCommand(() => this.CancelExecute());

        }
        
        
        
        
        
        /// <summary>
        /// The settings are saved before the switch back to the main view is requested.
        /// </summary>
        private void OkExecute()
        {
            _settings.Save();
            Messenger.Default.Send(new SimpleMessage { Type = SimpleMessage.MessageType.SwitchToMain });
            
        }


        private bool CanOkExecute()
        {
            return _settings.Modified;
        }




        /// <summary>
        /// Edits made before Cancel stay in this instance's _settings but are not saved here.
        /// </summary>
        private void CancelExecute()
        {
            Messenger.Default.Send(new SimpleMessage { Type = SimpleMessage.MessageType.SwitchToMain });
        }

        /// <summary>
        /// The settings properties below all follow one pattern: skip equal values, otherwise write
        /// to the model and notify.
        /// </summary>
        public int FTop
        {
            get
            {
                return _settings.FTop;
            }
            set
            {
                if (_settings.FTop == value)
                    return;
                _settings.FTop = value;
                RaisePropertyChanged("FTop");
            }
        }

        public int FLeft
        {
            get
            {
                return _settings.FLeft;
            }
            set
            {
                if (_settings.FLeft == value)
                    return;

                _settings.FLeft = value;
                RaisePropertyChanged("FLeft");
                
            }
        }

        public string Caption
        {
            get
            {
                return _settings.Caption;
            }
            set
            {
                if (_settings.Caption == value)
                    return;
                _settings.Caption = value;
                RaisePropertyChanged("Caption");
            }
        }

        /// <summary>
        /// Doubles are compared exactly, so any difference at all counts as a change.
        /// </summary>
        public double FntTextSize
        {
            get
            {
                return _settings.FntTextSize;
            }
            set
            {
                if (_settings.FntTextSize == value)
                    return;

                _settings.FntTextSize = value;
                RaisePropertyChanged("FntTextSize");

            }
        }

        public double FntDataSize
        {
            get
            {
                return _settings.FntDataSize;
            }
            set
            {
                if (_settings.FntDataSize == value)
                    return;

                _settings.FntDataSize = value;
                RaisePropertyChanged("FntDataSize");
            }
        }

        public double FntCaptionSize
        {
            get
            {
                return _settings.FntCaptionSize;
            }
            set
            {
                if (_settings.FntCaptionSize == value)
                    return;

                _settings.FntCaptionSize = value;
                RaisePropertyChanged("FntCaptionSize");
            }
        }

        public FontFamily FntText
        {
            get
            {
                return _settings.FntText;
            }
            set
            {
                if (_settings.FntText == value)
                    return;

                _settings.FntText = value;
                RaisePropertyChanged("FntText");
            }
        }

        public FontFamily FntCaption
        {
            get
            {
                return _settings.FntCaption;
            }
            set
            {
                if (_settings.FntCaption == value)
                    return;

                _settings.FntCaption = value;
                RaisePropertyChanged("FntCaption");
            }
        }
        

        public FontFamily FntData
        {
            get
            {
                return _settings.FntData;
            }
            set
            {
                if (_settings.FntData == value)
                    return;

                _settings.FntData = value;
                RaisePropertyChanged("FntData");
            }
        }

        /// <summary>
        /// Replacing the list raises no notification, so a bound view does not see a new list.
        /// </summary>
        public List<FontFamily> TTFnames
        {
            get
            {
                return _TTFnames;
            }
            set
            {
                _TTFnames = value;
            }
        }

       
    }
}
