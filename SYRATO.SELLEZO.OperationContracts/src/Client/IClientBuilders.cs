using System.Collections.Generic;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Client
{
    public interface IClientInformationBuilder
    {
        ClientDto GetClient();

        bool RegAsmPossible();
    }

    public interface ISoftwareBuilder
    {
        List<SoftwareDtoWithInstallPath> GetSoftware();

        List<SoftwareDtoWithInstallPath> GetSyratoSoftware();
    }

    public interface IHardwareBuilder
    {
        HardwareDto GetHardware();
    }

    public interface INetworkBuilder
    {
        NetworkDto GetNetwork();
    }

    public interface ISecurityBuilder
    {
        SecurityDto GetSecurity();
    }
}
