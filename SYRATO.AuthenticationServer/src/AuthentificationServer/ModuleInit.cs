/*
 * Registers AuthenticationService as the IAuthentication implementation in the SimpleInjector
 * container when a host imports this MEF-exported IModuleInit and calls Initialize.
 */
using System.ComponentModel.Composition;
using SYRATO.AuthenticationClientShared_.OperationContracts;
using SYRATO.AuthenticationServer_;
using SYRATO.ModuleLoader_;
using SimpleInjector;

namespace AuthentificationServer
{
    [Export(typeof(IModuleInit))]
    public class ModuleInit : IModuleInit
    {
        public void Initialize(Container container)
        {
            container.Register<IAuthentication, AuthenticationService>();
        }
    }
}
