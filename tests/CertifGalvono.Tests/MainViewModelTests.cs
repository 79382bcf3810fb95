/*
 * Drives MainViewModel through its properties and commands. Most tests give it a ListDataService
 * whose GetCertificates copies Stored and whose write methods throw, so a job that tried to write
 * would fail its test. Only the locator test goes through the real DataService, which it gets from
 * SimpleIoc's process-wide default container.
 */
extern alias program;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using GalaSoft.MvvmLight.Ioc;
using program::CertifGalvono.Model;
using program::CertifGalvono.ViewModel;
using Xunit;

namespace CertifGalvono.Tests
{
    /// <summary>
    /// MainViewModel from the program's own assembly. Where a job reads the data service, a list
    /// stands in for it: under Mono EF6 cannot map the Certificate of that assembly (see the test
    /// project file), so the data side of each job is tested in DataServiceTests.
    /// </summary>
    public class MainViewModelTests
    {
        private class ListDataService : IDataService
        {
            public readonly List<Certificate> Stored = new List<Certificate>();

            /// <summary>
            /// A new collection on each call, so the view model can change its list without
            /// touching Stored.
            /// </summary>
            public ObservableCollection<Certificate> GetCertificates() { return new ObservableCollection<Certificate>(Stored); }
            /// <summary>
            /// Throwing here makes any write the tested jobs attempt fail the test.
            /// </summary>
            public int CreateCertificate(Certificate dpl) { throw new NotSupportedException(); }
            public int UpdateCertificate(Certificate dpl) { throw new NotSupportedException(); }
            public int DeleteCertificate(Certificate dpl) { throw new NotSupportedException(); }
        }

        private static Certificate StoredCertificate()
        {
            return new Certificate
            {
                Id = 7, F1 = "Иванов Иван", F2 = "F2", F3 = "F3", F4 = "F4", F5 = "F5", F6 = "F6", F7 = "F7",
                F8 = new DateTime(2026, 1, 2), F9 = new DateTime(2026, 2, 3), F10 = "F10", F11 = new DateTime(2026, 3, 4)
            };
        }

        [Fact]
        public void LocatorGivesOneMainViewModelOverDataService()
        {
            var locator = new ViewModelLocator();
            var main = locator.Main;

            // Asking twice gives the same instance, so the locator shares one MainViewModel.
            Assert.Same(main, locator.Main);
            Assert.IsType<DataService>(SimpleIoc.Default.GetInstance<IDataService>());
            Assert.Empty(main.Certificates);
            // A new view model starts with a blank Dipl whose F11 falls on today; comparing Date
            // drops any time of day.
            Assert.Equal(DateTime.Today, main.Dipl.F11.Date);
        }

        [Fact]
        public void SearchListsCertificatesWhoseF1StartsWithTheText()
        {
            var service = new ListDataService();
            // The fourth certificate has F1 null, so the search must pass over it without failing.
            service.Stored.AddRange(new[]
            {
                new Certificate { F1 = "Иванов" }, new Certificate { F1 = "Петров" },
                new Certificate { F1 = "Ивашов" }, new Certificate()
            });
            var main = new MainViewModel(service);

            main.CertificateFio = "Ива";
            main.SearchCommand.Execute(null);
            // "Ива" matches Иванов and Ивашов but not Петров, in stored order, and the certificate
            // without F1 is left out.
            Assert.Equal(new[] { "Иванов", "Ивашов" }, main.Certificates.Select(c => c.F1));

            main.CertificateFio = "";
            main.SearchCommand.Execute(null);
            // Empty text gives 3 of the 4: the certificate with null F1 is still left out.
            Assert.Equal(3, main.Certificates.Count);
        }

        [Fact]
        public void NewKeepsF2ToF11AndClearsF1AndId()
        {
            var main = new MainViewModel(new ListDataService());
            // New is disabled on the blank starting form and becomes enabled once a stored
            // certificate with Id 7 is loaded.
            Assert.False(main.NewCommand.CanExecute(null));
            var stored = StoredCertificate();
            main.Dipl = stored;

            Assert.True(main.NewCommand.CanExecute(null));
            main.NewCommand.Execute(null);

            // New replaces Dipl with another object, copying F2 to F11 into it and leaving Id 0
            // and F1 null.
            Assert.NotSame(stored, main.Dipl);
            Assert.Equal(0, main.Dipl.Id);
            Assert.Null(main.Dipl.F1);
            Assert.Equal(new[] { stored.F2, stored.F3, stored.F4, stored.F5, stored.F6, stored.F7, stored.F10 },
                new[] { main.Dipl.F2, main.Dipl.F3, main.Dipl.F4, main.Dipl.F5, main.Dipl.F6, main.Dipl.F7, main.Dipl.F10 });
            Assert.Equal(new[] { stored.F8, stored.F9, stored.F11 }, new[] { main.Dipl.F8, main.Dipl.F9, main.Dipl.F11 });
        }

        [Fact]
        public void PickedCertificateGoesIntoTheFormAndNullChangesNothing()
        {
            var main = new MainViewModel(new ListDataService());
            var picked = StoredCertificate();

            main.SendCertificateCommand.Execute(picked);
            Assert.Same(picked, main.Dipl);

            // A null parameter leaves the current Dipl in place.
            main.SendCertificateCommand.Execute(null);
            Assert.Same(picked, main.Dipl);
        }

        [Fact]
        public void SaveIsDisabledWhileF1IsEmpty()
        {
            var main = new MainViewModel(new ListDataService());
            // Save takes the certificate as its parameter, so the check is made on the one passed
            // in.
            Assert.False(main.SaveCommand.CanExecute(main.Dipl));

            main.Dipl.F1 = "Иванов Иван";

            Assert.True(main.SaveCommand.CanExecute(main.Dipl));
        }

        [Fact]
        public void TabChangeTakesTheTabIndex()
        {
            var main = new MainViewModel(new ListDataService());

            main.TabSelectionChangedCommand.Execute(1);
            // A string is not converted to the int index: it ends in an InvalidCastException,
            // which reaches the caller wrapped in a TargetInvocationException.
            var wrongType = Assert.Throws<TargetInvocationException>(() => main.TabSelectionChangedCommand.Execute("1"));
            Assert.IsType<InvalidCastException>(wrongType.InnerException);
        }
    }
}
