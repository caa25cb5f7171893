namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    public interface ISystemInformationTransmitter
    {
        void HandleTransmission();
    }

    public interface IApplogInfoTransmitter
    {
        void CyclicTransmission();
    }

    public interface ISystemInfoCollector
    {
        void CyclicSaveSystemInfo();
    }
}
