/*
 * Entity Framework context exposing the Certificates set, connected either through a given
 * connection string or through the configured name.
 */
using System.Data.Entity;

namespace CertifGalvono.Model
{
    class CertifContext : DbContext
    {
        public CertifContext(string connString) : base(connString)
        { }
        public CertifContext() : base("name=dbContext")
        { }
        public DbSet<Certificate> Certificates { get; set; }
    }
}
