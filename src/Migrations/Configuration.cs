/*
 * Configures Entity Framework migrations for CertifContext with automatic migrations enabled and
 * an empty Seed step, so migrating never inserts rows.
 */
using System.Data.Entity.Migrations;
using CertifGalvono.Model;

namespace CertifGalvono.Migrations
{
    internal sealed class Configuration : DbMigrationsConfiguration<CertifContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = true;
        }

        protected override void Seed(CertifContext context)
        {
        }
    }
}
