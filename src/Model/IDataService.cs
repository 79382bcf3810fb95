/*
 * Contract for loading all certificates into an observable collection and for creating, updating
 * or deleting a single one, each returning an int.
 */
using System.Collections.ObjectModel;

namespace CertifGalvono.Model
{
    public interface IDataService
    {
        ObservableCollection<Certificate> GetCertificates();
        int CreateCertificate(Certificate dpl);
        int UpdateCertificate(Certificate dpl);
        int DeleteCertificate(Certificate dpl);
    }
}
