using System.Runtime.CompilerServices;

namespace CertifGalvono.ViewModel
{
    /// <summary>
    /// Each view model keeps the name set for it; one that was never named reports null.
    /// </summary>
    public static class ViewModelBaseExtension
    {
        public static readonly ConditionalWeakTable<GalaSoft.MvvmLight.ViewModelBase, string> _Name =
            new ConditionalWeakTable<GalaSoft.MvvmLight.ViewModelBase, string>();

        
        /// <summary>
        /// A later call replaces the name of the same view model only.
        /// </summary>
        public static void SetName(this GalaSoft.MvvmLight.ViewModelBase vmb, string str)
        {
            _Name.Remove(vmb);
            _Name.Add(vmb, str);
        }

        public static string DisplayName(this GalaSoft.MvvmLight.ViewModelBase vmb)
        {
            string name;
            _Name.TryGetValue(vmb, out name);
            return name;
        }

        
    }
}
