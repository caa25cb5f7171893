using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Moq;
using SimpleInjector;
using SYRATO.LicenseServer_.Abstractions;
using SYRATO.LicensingContracts_;
using SYRATO.ModuleLoader_;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;

namespace SYRATO.SELLEZO.ServerModules.Tests
{
    /// <summary>
    /// The licence server module (SYRATO.LicenseServer.dll) as the ServerService loads it, with the SELLEZO
    /// database behind mocked CQRS processors.
    /// </summary>
    public class LicenseServerTests : IClassFixture<OlsStandIn>
    {
        private static readonly Guid Anna = Guid.NewGuid(), Bernd = Guid.NewGuid(), Clara = Guid.NewGuid();
        private readonly OlsStandIn _ols;
        private readonly Mock<IQueryProcessor> _queries = new Mock<IQueryProcessor>();
        private readonly Mock<ICommandProcessor> _commands = new Mock<ICommandProcessor>();
        private readonly Container _container = new Container();

        public LicenseServerTests(OlsStandIn ols)
        {
            _ols = ols;
            _queries.Setup(x => x.Process(It.IsAny<LicenseAssignmentsQuery>())).Returns(new List<LicenseAssignmentDto>());
            _queries.Setup(x => x.Process(It.IsAny<GetLicensesRestrictionsQuery>())).Returns(new List<LicenseWithRestrictions>
            {
                new LicenseWithRestrictions { LicenseId = 9000, Restrictions = new List<LicenseRestriction> { new LicenseRestriction { Condition = "gast", Restricted = false } } }
            });
            _container.Options.AllowOverridingRegistrations = true;
            _container.RegisterInstance(_queries.Object);
            _container.RegisterInstance(_commands.Object);
            var dir = Path.GetDirectoryName(typeof(LicenseServerTests).Assembly.Location);
            _container.LoadModules(dir, "SYRATO.LicenseServer.dll");
            _container.LoadModules(dir, "SYRATO.OnlineLicenseServiceClientSellezo.dll");
            _container.RegisterInstance(OlsStandIn.CreateClient(_ols.Address));
        }

        private static ProductLicenseInfoDto Licence(int productId, int count, DateTime from, DateTime to) =>
            new ProductLicenseInfoDto { ProductId = productId, ProductName = "Produkt " + productId, LicenseCount = count, TimeRangeStart = from, TimeRangeEnd = to };

        [Fact]
        public void Without_a_valid_signed_package_from_the_online_service_every_licence_question_is_refused()
        {
            var evsaNex = new Mock<IEvsaNex>();
            evsaNex.Setup(x => x.OsaId).Returns(Guid.NewGuid());
            evsaNex.Setup(x => x.SellezoId).Returns("0000-1111-2222-3333-4444-5555-6666-7777");
            _container.RegisterInstance(evsaNex.Object);
            var licenses = _container.GetInstance<ILicenseService>();

            var refused = Assert.Throws<FaultException>(() => licenses.GetLicenseInfos());
            Assert.Equal("Es steht kein Lizenzpaket zur Verfügung, oder das Lizenzpaket ist ungültig.", refused.Message);
            Assert.Throws<FaultException>(() => licenses.CountLicenses(9000));
            Assert.Throws<FaultException>(() => licenses.AssignLicense(9000, Anna));
            _commands.Verify(x => x.Process(It.IsAny<AddLicenseAssignmentCommand>()), Times.Never);
            // The registration at start and the package download were sent and refused.
            Assert.Contains("/License/RegisterSellezoLicenseServer", _ols.Log.ToString());
            Assert.Contains("/License/GetSignedLicensePackage", _ols.Log.ToString());
            Assert.False(licenses.UseOldLicenseMethod());
            Assert.Throws<Exception>(() => licenses.TestOlsConnection());

            // The legacy licences of the VCS database are offered for conversion; the refusal is only logged.
            _queries.Setup(x => x.Process(It.IsAny<GetLicensesFromLicenseManagerQuery>())).Returns(new List<LicenseInfoWithUserRestrictionDto>
            {
                new LicenseInfoWithUserRestrictionDto { LicenseInfo = new ConcurrentProductLicenseInfo { ProductId = 9000, LicenseCount = 3, TimeRangeEnd = DateTime.Today.AddYears(1) } }
            });
            Assert.True(_container.GetInstance<ILicenseConverter>().ConvertLicenses());
            Assert.Contains("/License/TransmitConvertedLicenses", _ols.Log.ToString());
        }

        [Fact]
        public void A_machine_that_cannot_be_identified_gets_no_licence_package()
        {
            _container.LoadModules(Path.GetDirectoryName(typeof(LicenseServerTests).Assembly.Location), "SYRATO.EvsaNex.dll");
            var licenses = _container.GetInstance<ILicenseService>();

            // The OSA id can't be read (the SELLEZO database does not answer).
            _queries.Setup(x => x.Process(It.IsAny<GetOsaRegistrationQuery>())).Throws(new InvalidOperationException("Keine Verbindung zur Datenbank."));
            var refused = Assert.Throws<FaultException>(() => licenses.GetLicenseInfos());
            Assert.Equal("Der Rechner konnte nicht eindeutig identifiziert werden (Keine Verbindung zur Datenbank.)", refused.Message);
        }

        [Fact]
        public void Assignments_need_a_free_licence_and_over_assigned_products_are_withheld()
        {
            var contingent = new Contingent { Licences = { Licence(9000, 2, DateTime.Today.AddDays(-1), DateTime.Today.AddYears(1)) } };
            _container.RegisterInstance(new Mock<IEvsaNex>().Object);
            _container.RegisterInstance<ILicenseContingent>(contingent);
            var licenses = _container.GetInstance<ILicenseService>();
            var info = _container.GetInstance<ILicenseAssignmentInfo>();

            licenses.AssignLicense(9000, Anna);
            licenses.AssignLicense(9000, Bernd);
            licenses.AssignLicense(9000, Anna);
            var refused = Assert.Throws<FaultException>(() => licenses.AssignLicense(9000, Clara));
            Assert.Equal("Es ist keine freie Lizenz für das Produkt 9000 vorhanden.", refused.Message);
            Assert.Equal(2, licenses.CountAssignedLicenses(9000));
            Assert.Equal(2, licenses.GetLicenseInfos().Single().AssignedCount);
            _commands.Verify(x => x.Process(It.IsAny<AddLicenseAssignmentCommand>()), Times.Exactly(2));
            Assert.Equal(new[] { 9000 }, licenses.GetLicensedProducts(Anna));

            // One licence fewer in the package: the product is over-assigned and no longer counts for anyone.
            contingent.Licences[0].LicenseCount = 1;
            Assert.Empty(licenses.GetLicensedProducts(Anna));
            Assert.Empty(licenses.GetUserLicenseAssignments(Anna));
            Assert.Throws<FaultException>(() => info.HasLicense(Anna, 9000));

            licenses.RemoveLicenseAssignment(9000, Bernd);
            _commands.Verify(x => x.Process(It.Is<RemoveLicenseAssignmentCommand>(c => c.ProductId == 9000 && c.UserId == Bernd)), Times.Once);
            Assert.True(info.HasLicense(Anna, 9000));
            Assert.Equal(new[] { 9000 }, licenses.GetLicensedProducts(Anna));
        }

        [Fact]
        public void Concurrent_seats_follow_validity_restrictions_and_free_seats()
        {
            var info = new Mock<ILicenseInfo>();
            // The last valid day is stored as midnight; a seat is still granted on that day.
            info.Setup(x => x.GetLicenseInfos()).Returns(new[] { Licence(9000, 2, DateTime.Today.AddMonths(-1), DateTime.Today), Licence(156000, 5, DateTime.Today.AddYears(-1), DateTime.Today.AddDays(-1)) });
            _container.RegisterInstance(info.Object);
            var seats = _container.GetInstance<ILicenseServiceSignalR>();
            LicenseGetState Get(Guid user, string name, int licence = 9000) => seats.GetLicense(new GetLicenseParams { UserId = user, Username = name, LicenseId = licence, Application = "VCS" });

            Assert.Equal(LicenseGetState.NoError, Get(Anna, "anna"));
            Assert.Equal(LicenseGetState.NoError, Get(Anna, "ANNA"));
            Assert.Equal(LicenseGetState.NoError, Get(Bernd, "bernd"));
            Assert.Equal(LicenseGetState.NoFreeLicenses, Get(Clara, "clara"));
            Assert.Equal(LicenseGetState.UserInPackage, Get(Guid.NewGuid(), "Gast"));
            Assert.Equal(LicenseGetState.OutOfDate, Get(Clara, "clara", 156000));
            Assert.Equal(LicenseGetState.LicenseInformationNotFound, Get(Clara, "clara", 4711));
            Assert.Equal(2, seats.GetCache().Count);

            seats.LogOffUser(Anna);
            Assert.Equal(LicenseGetState.NoError, Get(Clara, "clara"));
            Assert.True(seats.LicenseAvailable(9000));
            Assert.False(seats.LicenseAvailable(156000));
        }

        private class Contingent : ILicenseContingent
        {
            public List<ProductLicenseInfoDto> Licences { get; } = new List<ProductLicenseInfoDto>();
            public int CountLicenses(int productId) => Licences.Where(x => x.ProductId == productId).Sum(x => x.LicenseCount);
            public IEnumerable<ProductLicenseInfoDto> GetLicenseInfos() => Licences;
            public void GetLicensePackage() { }
            public bool UseOldLicenseMethod() => false;
        }
    }
}
