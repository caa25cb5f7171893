using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.ServiceModel;
using SYRATO.SELLEZO.Communication_;

namespace ServerApp.Tests
{
    /// <summary>
    /// Test double of one of the ServerService's local endpoints: a WCF service implementing the contract, hosted at
    /// the address the web app calls; each operation answers from a handler the test sets (others fault).
    /// </summary>
    public sealed class FakeService<TContract> : IDisposable
    {
        private static readonly MethodInfo[] Operations = typeof(TContract).GetInterfaces().Concat(new[] { typeof(TContract) })
            .SelectMany(i => i.GetMethods()).ToArray();
        private static readonly ConcurrentDictionary<string, Func<object[], object>> Handlers = new ConcurrentDictionary<string, Func<object[], object>>();
        private static readonly Type ServiceType = EmitServiceType();
        private readonly ServiceHost _host;

        public FakeService(Uri baseAddress)
        {
            _host = new ServiceHost(Activator.CreateInstance(ServiceType), baseAddress);
            _host.AddServiceEndpoint(typeof(TContract), BindingFactory.CreateNetNamedPipeBinding(), "pipe");
            _host.Open();
        }

        public FakeService<TContract> On(string operation, Func<object[], object> handler)
        {
            Handlers[operation] = handler;
            return this;
        }

        public void Dispose()
        {
            Handlers.Clear();
            _host.Abort();
        }

        public static object Dispatch(int index, object[] args)
        {
            if (!Handlers.TryGetValue(Operations[index].Name, out var handler))
                throw new FaultException("Im Test nicht vorgesehen: " + Operations[index].Name);
            return handler(args);
        }

        private static Type EmitServiceType()
        {
            var module = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Fake" + typeof(TContract).Name), AssemblyBuilderAccess.Run)
                .DefineDynamicModule("Fake");
            var type = module.DefineType("Fake" + typeof(TContract).Name, TypeAttributes.Public, typeof(object), new[] { typeof(TContract) });
            type.SetCustomAttribute(new CustomAttributeBuilder(typeof(ServiceBehaviorAttribute).GetConstructor(Type.EmptyTypes), new object[0],
                new[] { typeof(ServiceBehaviorAttribute).GetProperty(nameof(ServiceBehaviorAttribute.InstanceContextMode)),
                        typeof(ServiceBehaviorAttribute).GetProperty(nameof(ServiceBehaviorAttribute.ConcurrencyMode)) },
                new object[] { InstanceContextMode.Single, ConcurrencyMode.Multiple }));
            var dispatch = typeof(FakeService<TContract>).GetMethod(nameof(Dispatch));
            for (var i = 0; i < Operations.Length; i++)
            {
                var operation = Operations[i];
                var parameters = operation.GetParameters();
                var method = type.DefineMethod(operation.DeclaringType.Name + "." + operation.Name,
                    MethodAttributes.Private | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
                    operation.ReturnType, parameters.Select(p => p.ParameterType).ToArray());
                var il = method.GetILGenerator();
                il.Emit(OpCodes.Ldc_I4, i);
                il.Emit(OpCodes.Ldc_I4, parameters.Length);
                il.Emit(OpCodes.Newarr, typeof(object));
                for (var p = 0; p < parameters.Length; p++)
                {
                    il.Emit(OpCodes.Dup);
                    il.Emit(OpCodes.Ldc_I4, p);
                    il.Emit(OpCodes.Ldarg, p + 1);
                    if (parameters[p].ParameterType.IsValueType)
                        il.Emit(OpCodes.Box, parameters[p].ParameterType);
                    il.Emit(OpCodes.Stelem_Ref);
                }
                il.Emit(OpCodes.Call, dispatch);
                if (operation.ReturnType == typeof(void))
                    il.Emit(OpCodes.Pop);
                else
                    il.Emit(OpCodes.Unbox_Any, operation.ReturnType);
                il.Emit(OpCodes.Ret);
                type.DefineMethodOverride(method, operation);
            }

            return type.CreateType();
        }
    }
}
