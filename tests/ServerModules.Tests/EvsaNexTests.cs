using System;
using System.IO;
using Microsoft.Win32;
using Moq;
using SimpleInjector;
using SYRATO.ModuleLoader_;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;

namespace SYRATO.SELLEZO.ServerModules.Tests
{
    /// <summary>
    /// The EvsaNex module (SYRATO.EvsaNex.dll) as the ServerService loads it, on mocked CQRS processors.
    /// </summary>
    public class EvsaNexTests
    {
        private static readonly Guid OsaId = Guid.NewGuid();
        private readonly Mock<IQueryProcessor> _queries = new Mock<IQueryProcessor>();
        private readonly Mock<ICommandProcessor> _commands = new Mock<ICommandProcessor>();

        private IEvsaNex CreateEvsaNex()
        {
            var container = new Container();
            container.RegisterInstance(_queries.Object);
            container.RegisterInstance(_commands.Object);
            container.LoadModules(Path.GetDirectoryName(typeof(EvsaNexTests).Assembly.Location), "SYRATO.EvsaNex.dll");
            return container.GetInstance<IEvsaNex>();
        }

        [Fact]
        public void Osa_id_and_description_fall_back_to_the_registration_and_CreateVcsGuid_stores_it()
        {
            _queries.Setup(x => x.Process(It.IsAny<GetOsaIdQuery>())).Returns(Guid.Empty);
            _queries.Setup(x => x.Process(It.IsAny<GetDescriptionQuery>())).Returns((string)null);
            _queries.Setup(x => x.Process(It.IsAny<GetOsaRegistrationQuery>()))
                .Returns(new OsaRegistration { Osa = OsaId, Name = "Autohaus Muster", Street = "Hauptstr. 1", Postal = "1010", City = "Wien" });
            var evsaNex = CreateEvsaNex();

            Assert.Equal(OsaId, evsaNex.OsaId);
            Assert.Equal("Autohaus Muster, Hauptstr. 1, 1010, Wien", evsaNex.GetDescription);

            evsaNex.CreateVcsGuid();
            _commands.Verify(x => x.Process(It.Is<CreateVcsGuidCommand>(c => c.Guid == OsaId)), Times.Once);

            // Once the VCS database has the id, it is read from there and not written again.
            var stored = Guid.NewGuid();
            _queries.Setup(x => x.Process(It.IsAny<GetOsaIdQuery>())).Returns(stored);
            evsaNex.CreateVcsGuid();
            evsaNex.ResetEvsaNexCache();
            Assert.Equal(stored, evsaNex.OsaId);
            _commands.Verify(x => x.Process(It.IsAny<CreateVcsGuidCommand>()), Times.Once);
        }

        [Fact]
        public void The_machine_fingerprint_is_hashed_from_this_machine_and_kept_in_the_registry()
        {
            var evsaNex = CreateEvsaNex();

            // CPU, BIOS and board as WMI gives them (the System.Management stand-in reads this machine): an MD5 in hex.
            Assert.Matches("^([0-9A-F]{4}-){7}[0-9A-F]{4}$", evsaNex.GeneratedSellezoId);
            Assert.Equal(evsaNex.GeneratedSellezoId, evsaNex.SellezoId);
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"Software\SYRATO\SELLEZO_Server"))
                Assert.Equal(evsaNex.SellezoId, key.GetValue("Sellezo_Id"));
        }
    }
}
