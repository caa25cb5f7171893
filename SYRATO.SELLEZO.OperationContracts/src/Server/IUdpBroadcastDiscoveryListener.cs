using System.Threading.Tasks;

namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    public interface IUdpBroadcastDiscoveryListener
    {
        Task Start();
    }
}
