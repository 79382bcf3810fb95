namespace CertifGalvono.ViewModel
{
    /// <summary>
    /// The name is held in one static field, so every view model reports the last name set.
    /// </summary>
    public static class ViewModelBaseExtension
    {
        public static string _Name ;

        
        /// <summary>
        /// The receiver is ignored; the call only overwrites the shared name.
        /// </summary>
        public static void SetName(this GalaSoft.MvvmLight.ViewModelBase vmb, string str)
        {
            _Name = str;
        }

        public static string DisplayName(this GalaSoft.MvvmLight.ViewModelBase vmb)
        {
            return _Name;
        }

        
    }
}
