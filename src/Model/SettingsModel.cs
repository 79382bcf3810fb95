/*
 * Holds window position, font families, font sizes and a caption, mirrored from the application's
 * Properties.Settings. Each property setter ignores an unchanged value and otherwise sets
 * Modified, so Modified reports unsaved edits. Reload reads the stored values through the setters
 * and then clears the flag, while Save writes back only when the flag is set and clears it once
 * the write succeeds. Font families are stored as their Source strings and rebuilt with new
 * FontFamily on load.
 */
using System.Windows.Media;

namespace CertifGalvono.Model
{

    #region SettingsInterface
    /// <summary>
    /// Modified is read-only here, so callers can only clear it through Reload or Save.
    /// </summary>
    interface ISettingsModel
    {
        int FTop { get; set; }
        int FLeft { get; set; }
        FontFamily FntData { get; set; }
        double FntDataSize { get; set; }
        FontFamily FntText { get; set; }
        double FntTextSize { get; set; }
        double FntCaptionSize { get; set; }
        FontFamily FntCaption { get; set; }
        string Caption { get; set; }
        bool Modified { get; }
        void Reload();
        void Save();
    }
    #endregion

    class SettingsModel : ISettingsModel
    {
        private int _FTop;
        private int _FLeft;
        private FontFamily _FntText;
        private FontFamily _FntData;
        private double _FntTextSize;
        private double _FntDataSize;
        private FontFamily _FntCaption;
        private double _FntCaptionSize;
        private string _Caption;

        /// <summary>
        /// LoadSettings goes through the property setters, which set Modified; Reload clears it
        /// afterwards, so a new instance starts unmodified.
        /// </summary>
        public SettingsModel()
        {
            Reload();
        }
        #region Properties
        public string Caption 
        {
            get { return _Caption; }
            set 
            {
                // An equal value returns early, so assigning the current caption does not mark the
                // settings as modified.
                if (_Caption == value) { return; }
                _Caption = value;
                Modified = true;
            }
        }
        public int FTop
        {
            get{ return _FTop;}
            set 
            {
                if (_FTop == value) { return; }
                _FTop = value;
                Modified = true;
            }
        }
        public int FLeft
        {
            get { return _FLeft; }
            set 
            {
                if (_FLeft == value) { return; }
                _FLeft = value;
                Modified = true;
            }
        }
        public FontFamily FntText
        {
            get {  return _FntText; }
            set {
                if (_FntText == value) { return; }
                _FntText = value;
                Modified = true;
            }
        }
        public FontFamily FntCaption
        {
            get { return _FntCaption; }
            set
            {
                if (_FntCaption == value) { return; }
                _FntCaption = value;
                Modified = true;
            }
        }
        public FontFamily FntData
        {
            get { return _FntData; }
            set {
                if (_FntData == value) { return; }
                _FntData = value;
                Modified = true;
            }
        }
        public double FntTextSize
        {
            get {  return _FntTextSize; }
            set {
                // Exact double comparison: any difference, however small, counts as a change and
                // sets Modified.
                if (_FntTextSize == value) { return; }
                _FntTextSize = value;
                Modified = true;
            }
        }
        public double FntDataSize
        {
            get {  return _FntDataSize; }
            set {
                if (_FntDataSize == value) { return; }
                _FntDataSize = value;
                Modified = true;
            }
        }
        public double FntCaptionSize
        {
            get { return _FntCaptionSize; }
            set
            {
                if (_FntCaptionSize == value) { return; }
                _FntCaptionSize = value;
                Modified = true;
            }
        }
        /// <summary>
        /// Set by a property setter only when a value actually changes; cleared by Reload and by
        /// SaveSettings.
        /// </summary>
        public bool Modified { get; private set; }
        
        #endregion

        #region Methods
        /// <summary>
        /// Copies every value into Properties.Settings.Default and persists it. Fonts are stored by
        /// their Source string, so FntText, FntData and FntCaption must be non-null or the Source
        /// access throws before anything is saved.
        /// </summary>
        private void SaveSettings()
        {
            Properties.Settings.Default.FTop = FTop;
            Properties.Settings.Default.FLeft = FLeft;
            Properties.Settings.Default.Caption = Caption;
            Properties.Settings.Default.FntText = FntText.Source;
            Properties.Settings.Default.FntData = FntData.Source;
            Properties.Settings.Default.FntCaption = FntCaption.Source;
            Properties.Settings.Default.FntTextSize = FntTextSize;
            Properties.Settings.Default.FntDataSize = FntDataSize;
            Properties.Settings.Default.FntCaptionSize = FntCaptionSize;
            Properties.Settings.Default.Save();
            // Cleared only after the stored settings' Save returns, so a save that throws leaves
            // the model still marked as modified.
            Modified = false;
        }

        /// <summary>
        /// Assigns through the public setters, so every value that differs from the current field
        /// sets Modified; only Reload clears it afterwards.
        /// </summary>
        private void LoadSettings()
        {
            FTop = Properties.Settings.Default.FTop;
            FLeft = Properties.Settings.Default.FLeft;
            Caption = Properties.Settings.Default.Caption;
            // Each font is rebuilt from its stored Source string, the reverse of the conversion in
            // SaveSettings.
            FntText = new FontFamily(Properties.Settings.Default.FntText);
            FntData = new FontFamily(Properties.Settings.Default.FntData);
            FntCaption = new FontFamily(Properties.Settings.Default.FntCaption);
            FntTextSize = Properties.Settings.Default.FntTextSize;
            FntDataSize = Properties.Settings.Default.FntDataSize;
            FntCaptionSize = Properties.Settings.Default.FntCaptionSize;
        }

        /// <summary>
        /// Discards any unsaved edits by overwriting every property with the stored values.
        /// </summary>
        public void Reload()
        {
            LoadSettings();
            Modified = false;
        }

        public void Save()
        {
            // Skips the write when nothing has changed since the last Reload or Save, so calling
            // Save repeatedly costs nothing.
            if (!Modified) { return; }
            SaveSettings();
        }

        #endregion
    }
}
