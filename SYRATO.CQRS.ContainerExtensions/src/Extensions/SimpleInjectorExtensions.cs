/*
 * Registers command and query handlers and their decorators with a Simple Injector container,
 * either by scanning assemblies or one type at a time. Scanning passes types through
 * FilterRelevantCommandQueryHandlers, which pairs each concrete type with every generic handler
 * interface it implements. SeperateHandlersAndDecorators then splits those pairs on whether the
 * type carries HandlerDecoratorAttribute. Plain handlers are registered first, then decorators in
 * ascending Order. The generic single-type methods pass the container's Register or
 * RegisterDecorator to a shared private helper, so one interface search serves both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SYRATO.CQRS.Command;
using SYRATO.CQRS.ContainerExtensions.Attributes;
using SYRATO.CQRS.Query;
using SimpleInjector;

namespace SYRATO.CQRS.ContainerExtensions.Extensions
{
    public static class SimpleInjectorExtensions
    {
        public static Container RegisterCommandQueryHandler(this Container @this, Assembly assembly)
        {
            // A selector that returns true keeps every type defined in the assembly.
            @this.RegisterCommandQueryHandler(new[] { assembly }, x => true);

            return @this;
        }

        public static Container RegisterCommandQueryHandler(this Container @this, IEnumerable<Assembly> assemblies, Func<Type, bool> typeSelector)
        {
            // Each type passing typeSelector yields one entry per handler interface it implements,
            // so a class implementing two handler interfaces yields two entries.
            var relevants = assemblies
                .SelectMany(x => x.DefinedTypes.Select(t => t.AsType()).Where(typeSelector))
                .ToList()
                .FilterRelevantCommandQueryHandlers()
                .ToList()
                .SeperateHandlersAndDecorators();

            // Each pair is its own registration, so a class serving two interfaces is registered
            // once per interface.
            relevants.Handlers.ToList().ForEach(x => @this.Register(x.ServiceType, x.HandlerType));

            // OrderBy is stable, so decorators with equal Order keep scan order. Simple Injector
            // wraps later-registered decorators around earlier ones, so the highest Order ends up
            // outermost.
            relevants.Decorators.OrderBy(x => x.HandlerDecoratorAttribute.Order).ToList().ForEach(x => @this.RegisterDecorator(x.ServiceType, x.HandlerType));

            return @this;
        }

        private class HandlerAndServiceType
        {
            public HandlerAndServiceType(Type handlerType, Type serviceType)
            {
                HandlerType = handlerType;
                ServiceType = serviceType;
            }

            public Type HandlerType { get; }
            public Type ServiceType { get; }
        }

        private class DecoratorAndServiceType : HandlerAndServiceType
        {
            /// <summary>
            /// Takes the pair from the scanned entry and keeps the attribute so decorators can be
            /// sorted on its Order.
            /// </summary>
            public DecoratorAndServiceType(HandlerAndServiceType handler, HandlerDecoratorAttribute attribute) : base(handler.HandlerType, handler.ServiceType)
            {
                HandlerDecoratorAttribute = attribute;
            }

            public HandlerDecoratorAttribute HandlerDecoratorAttribute { get; }
        }

        private class HandlersAndDecorators
        {
            public HandlersAndDecorators(IEnumerable<HandlerAndServiceType> handlers, IEnumerable<DecoratorAndServiceType> decorators)
            {
                Handlers = handlers;
                Decorators = decorators;
            }

            public IEnumerable<HandlerAndServiceType> Handlers { get; }
            public IEnumerable<DecoratorAndServiceType> Decorators { get; }
        }

        private static IEnumerable<HandlerAndServiceType> FilterRelevantCommandQueryHandlers(this IEnumerable<Type> sourceTypes)
        {
            // These non-generic base interfaces let IsAssignableFrom accept any generic command or
            // query handler interface derived from them.
            var commandHandlerTypeInfo = typeof(ICommandHandler).GetTypeInfo();
            var queryHandlerTypeInfo = typeof(IQueryHandler).GetTypeInfo();

            // Abstract types and interfaces are skipped because they cannot be constructed. For a
            // generic class declared with parameter T that implements ICommandHandler<T>, the
            // interface contains generic parameters, so its service becomes the definition
            // ICommandHandler<> for open-generic registration. Closed interfaces are kept as they
            // are, and the IsGenericType check leaves out the non-generic bases themselves.
            return
                sourceTypes
                    .Select(x => new { Type = x, TypeInfo = x.GetTypeInfo() })
                    .Where(x => !x.TypeInfo.IsAbstract && !x.TypeInfo.IsInterface)
                    .SelectMany(x => x.TypeInfo.ImplementedInterfaces
                        .Select(i => new { Type = i, TypeInfo = i.GetTypeInfo() })
                        .Where(i => i.TypeInfo.IsInterface && i.TypeInfo.IsGenericType)
                        .Where(i => commandHandlerTypeInfo.IsAssignableFrom(i.TypeInfo) || queryHandlerTypeInfo.IsAssignableFrom(i.TypeInfo))
                        .Select(i => new HandlerAndServiceType(x.Type, i.Type.ContainsGenericParameters ? i.Type.GetGenericTypeDefinition() : i.Type)));
        }

        private static HandlersAndDecorators SeperateHandlersAndDecorators(this IEnumerable<HandlerAndServiceType> all)
        {
            // Grouping on attribute presence gives at most two groups. ToArray evaluates the
            // grouping once, and the lazy sequences below read from that array. Empty input yields
            // two empty sequences.
            var by = all
                .Select(x => new { Handler = x, Attribute = x.HandlerType.GetTypeInfo().GetCustomAttribute<HandlerDecoratorAttribute>() })
                .GroupBy(x => x.Attribute != null)
                .Select(x => new { IsDecorator = x.Key, Value = x.AsEnumerable() })
                .ToArray();

            var handlers = by.Where(x => !x.IsDecorator).SelectMany(x => x.Value.Select(h => h.Handler));
            // A decorator type with several handler interfaces produces one entry per interface,
            // each carrying the same attribute.
            var decorators = by.Where(x => x.IsDecorator).SelectMany(x => x.Value.Select(h => new DecoratorAndServiceType(h.Handler, h.Attribute)));

            return new HandlersAndDecorators(handlers, decorators);
        }

        public static Container RegisterCommandHandler<THandler>(this Container @this) where THandler : ICommandHandler
        {
            // The method group binds to Register(Type, Type). Because THandler is always a closed
            // type, only closed interfaces are registered.
            RegisterCommandHandler<THandler>(@this.Register);

            return @this;
        }

        public static Container RegisterCommandHandlerDecorator<THandler>(this Container @this) where THandler : ICommandHandler
        {
            RegisterCommandHandler<THandler>(@this.RegisterDecorator);

            return @this;
        }

        private static void RegisterCommandHandler<THandler>(Action<Type, Type> registerAction) where THandler : ICommandHandler
        {
            var handlerType = typeof(THandler);

            // Unlike scanning, this matches exact generic definitions rather than assignability. A
            // THandler with no matching interface registers nothing and raises no error.
            typeof(THandler)
                .GetTypeInfo()
                .ImplementedInterfaces
                .Select(x => new { Type = x, TypeInfo = x.GetTypeInfo() })
                .Where(x => x.TypeInfo.IsInterface
                    && x.TypeInfo.IsGenericType
                    && (x.TypeInfo.GetGenericTypeDefinition() == typeof(ICommandHandler<>)
                            || x.TypeInfo.GetGenericTypeDefinition() == typeof(ICommandHandler<,>)))
                .ToList()
                .ForEach(x => registerAction(x.Type, handlerType));
        }

        public static Container RegisterQueryHandler<THandler>(this Container @this) where THandler : IQueryHandler
        {
            RegisterQueryHandler<THandler>(@this.Register);

            return @this;
        }

        public static Container RegisterQueryHandlerDecorator<THandler>(this Container @this) where THandler : IQueryHandler
        {
            RegisterQueryHandler<THandler>(@this.RegisterDecorator);

            return @this;
        }

        private static void RegisterQueryHandler<THandler>(Action<Type, Type> registerAction) where THandler : IQueryHandler
        {
            var handlerType = typeof(THandler);

            // Only the two-parameter IQueryHandler<,> definition counts here.
            typeof(THandler)
                .GetTypeInfo()
                .ImplementedInterfaces
                .Select(x => new { Type = x, TypeInfo = x.GetTypeInfo() })
                .Where(x => x.TypeInfo.IsInterface
                    && x.TypeInfo.IsGenericType
                    && x.TypeInfo.GetGenericTypeDefinition() == typeof(IQueryHandler<,>))
                .ToList()
                .ForEach(x => registerAction(x.Type, handlerType));
        }
    }
}
