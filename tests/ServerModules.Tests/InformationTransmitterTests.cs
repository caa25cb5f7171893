using System;
using System.IO;
using System.Linq;
using Moq;
using SimpleInjector;
using SYRATO.LicensingContracts_;
using SYRATO.ModuleLoader_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;

namespace SYRATO.SELLEZO.ServerModules.Tests
{
    /// <summary>
    /// The information transmitter module (SYRATO.SELLEZO.InformationTransmitter.dll) as the ServerService loads it,
    /// with the server service and the online licence service as mocks.
    /// </summary>
    public class InformationTransmitterTests
    {
        [Fact]
        public void PCs_without_SELLEZO_are_sent_once_a_day_and_again_after_a_failed_send()
        {
            var server = new Mock<IServerAppToServerSvc>();
            var ids = new OsaSellezoDto(Guid.NewGuid(), "0000-1111");
            server.Setup(x => x.GetOsaSellezoIds()).Returns(ids);
            server.Setup(x => x.GetPcsWithoutSellezo()).Returns(new[]
            {
                new PcInfo { Name = "KASSE-1", Ip = "10.0.0.1", Product = "VCS" },
                new PcInfo { Name = "KASSE-1", Ip = "10.0.0.9", Product = "VCS" },
                new PcInfo { Name = "WERKSTATT", Ip = "10.0.0.2", Product = "JPS" }
            });
            var ols = new Mock<IOnlineLicenseServiceSellezo>();
            ols.Setup(x => x.TransmitClientsWithoutSellezo(It.IsAny<UpdateCustomerInfoDto>())).Throws(new Exception("Forbidden"));

            var container = new Container();
            container.RegisterInstance(server.Object);
            container.RegisterInstance(ols.Object);
            container.LoadModules(Path.GetDirectoryName(typeof(InformationTransmitterTests).Assembly.Location), "SYRATO.SELLEZO.InformationTransmitter.dll");

            // The first send happens when the transmitter is made; it is refused and only logged.
            var transmitter = container.GetInstance<IApplogInfoTransmitter>();
            ols.Verify(x => x.TransmitClientsWithoutSellezo(It.IsAny<UpdateCustomerInfoDto>()), Times.Once);

            ols.Reset();
            transmitter.CyclicTransmission();
            transmitter.CyclicTransmission();
            ols.Verify(x => x.TransmitClientsWithoutSellezo(It.Is<UpdateCustomerInfoDto>(d =>
                d.OsaSellezoDto == ids && d.PcsWithoutSellezo.Select(p => p.Name).SequenceEqual(new[] { "KASSE-1", "WERKSTATT" }) &&
                d.PcsWithoutSellezo[0].Ip == "10.0.0.1")), Times.Once);
        }
    }
}
