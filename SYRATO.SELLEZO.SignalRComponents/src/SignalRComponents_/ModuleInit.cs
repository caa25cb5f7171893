/*
 * Registers the connection store as a single container instance, so every hub shares its client
 * maps and server id.
 */
using System.ComponentModel.Composition;
using SYRATO.ModuleLoader_;
using SYRATO.SELLEZO.OperationContracts_.SignalR;
using SimpleInjector;

namespace SYRATO.SELLEZO.SignalRComponents_
{
    [Export(typeof(IModuleInit))]
    public class ModuleInit : IModuleInit
    {
        public void Initialize(Container container)
        {
            container.RegisterSingleton<IConnectionIdToClientStore, ConnectionIdToClientStore>();
        }
    }
}
