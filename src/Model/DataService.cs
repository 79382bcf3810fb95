/*
 * Reads and writes certificates through a single CertifContext kept for the service's lifetime.
 * The constructor registers an initializer that migrates the database to the latest Configuration
 * before the context is first used, and each write method saves immediately.
 */
using System.Collections.ObjectModel;
using CertifGalvono.Migrations;
using System.Data.Entity;

namespace CertifGalvono.Model
{
    public class DataService : IDataService
    {
        private CertifContext context;
      
        public DataService()
        {
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<CertifContext, Configuration>());
            context = new CertifContext("DbContext");
        }
        public ObservableCollection<Certificate> GetCertificates()
        {
            ObservableCollection<Certificate> listCertifs = new ObservableCollection<Certificate>();

            // Enumerating the DbSet runs a query and copies the tracked entities into a new
            // collection, so adding to or removing from that collection changes nothing in the
            // database.
            foreach (var p in context.Certificates)
            {
                listCertifs.Add(p);
            }
            return listCertifs;
        }
        public int CreateCertificate(Certificate dpl)
        {
            context.Certificates.Add(dpl);
            context.SaveChanges();
            // SaveChanges has filled Id with the key the store generated.
            return dpl.Id;
        }
        public int UpdateCertificate(Certificate dpl)
        {

            // Nothing is attached here, so only edits made to an entity already tracked by this
            // same context, such as one returned by GetCertificates, are persisted.
            context.SaveChanges();
            return dpl.Id;
        }
        public int DeleteCertificate(Certificate dpl)
        {
            context.Certificates.Remove(dpl);
            context.SaveChanges();
            return 0;
        }    
    }
}
