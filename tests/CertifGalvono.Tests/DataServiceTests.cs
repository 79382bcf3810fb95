/*
 * Round-trips certificates through DataService on a real database. Each check reads back through a
 * new DataService instance, so it does not rest on the instance that wrote the row. Validation
 * failures are expected to surface from CreateCertificate as DbEntityValidationException.
 */
using System;
using System.Data.Entity.Validation;
using System.Linq;
using CertifGalvono.Model;
using Xunit;

namespace CertifGalvono.Tests
{
    /// <summary>
    /// The program's data path (DataService, CertifContext, the automatic migration) on the tests'
    /// database, which .ci/run drops so that the first use here creates and migrates it.
    /// </summary>
    public class DataServiceTests
    {
        private static Certificate Stored(int id)
        {
            // Single throws when the id is missing or appears twice, so a lost or duplicated row
            // fails the calling test at this point.
            return new DataService().GetCertificates().Single(c => c.Id == id);
        }

        [Fact]
        public void CreatedCertificateGetsAnIdAndComesBackWithEveryField()
        {
            var dpl = new Certificate
            {
                F1 = "Иванов Иван Иванович", F2 = "гальваник", F3 = "третьего разряда", F4 = "F4", F5 = "F5",
                F6 = "F6", F7 = "F7", F8 = new DateTime(2026, 3, 5), F9 = new DateTime(2026, 4, 6),
                F10 = "№ 15", F11 = new DateTime(2026, 5, 7)
            };
            int id = new DataService().CreateCertificate(dpl);

            // A zero id would mean none was assigned, so any other value shows the row got an id
            // on creation.
            Assert.NotEqual(0, id);
            var stored = Stored(id);
            Assert.Equal(new[] { dpl.F1, dpl.F2, dpl.F3, dpl.F4, dpl.F5, dpl.F6, dpl.F7, dpl.F10 },
                new[] { stored.F1, stored.F2, stored.F3, stored.F4, stored.F5, stored.F6, stored.F7, stored.F10 });
            // The dates are compared apart from the strings because each array needs one element
            // type; the values carry no time of day, so only the date parts are checked.
            Assert.Equal(new[] { dpl.F8, dpl.F9, dpl.F11 }, new[] { stored.F8, stored.F9, stored.F11 });
        }

        [Fact]
        public void UpdateOfLoadedCertificateIsStored()
        {
            var service = new DataService();
            // F1 is filled because a certificate without it is refused (see the last test).
            int id = service.CreateCertificate(new Certificate { F1 = "Петров Пётр", F2 = "до" });
            var loaded = service.GetCertificates().Single(c => c.Id == id);

            loaded.F2 = "после";
            service.UpdateCertificate(loaded);

            Assert.Equal("после", Stored(id).F2);
        }

        [Fact]
        public void DeleteRemovesCertificate()
        {
            var service = new DataService();
            var dpl = new Certificate { F1 = "Сидоров Сидор" };
            int id = service.CreateCertificate(dpl);

            // The same object that was created is deleted, not one loaded back from the store.
            service.DeleteCertificate(dpl);

            Assert.DoesNotContain(new DataService().GetCertificates(), c => c.Id == id);
        }

        [Fact]
        public void CertificateWithoutF1OrWithTooLongF1IsRefused()
        {
            Assert.Throws<DbEntityValidationException>(() => new DataService().CreateCertificate(new Certificate()));
            // 257 characters is refused, so F1 has a length limit below that.
            Assert.Throws<DbEntityValidationException>(() =>
                new DataService().CreateCertificate(new Certificate { F1 = new string('Я', 257) }));
        }
    }
}
