using CertifGalvono.Model;

namespace CertifGalvono.MessageInfrastructure
{
    /// <summary>
    /// Carries a certificate picked from the list to the view model that edits it.
    /// </summary>
    public class CertifMessageCommunicator
    {
        public Certificate Dpl { get; set; }
    }
}
