using SimpleInjector;
using SYRATO.CQRS.Command;
using SYRATO.CQRS.ContainerExtensions.Attributes;
using SYRATO.CQRS.ContainerExtensions.Extensions;
using SYRATO.CQRS.Query;
using Xunit;

namespace Foundation.Tests.Cqrs
{
    public class LengthQuery : BaseQuery<int> { public string Text; }

    public class LengthQueryHandler : BaseQueryHandler<LengthQuery, int>
    {
        protected override int ExecuteInternal(LengthQuery query) => query.Text.Length;
    }

    // Generic decorators: the assembly scan must register them by their open interface.
    [HandlerDecorator(Order = 1)]
    public class TimesTwoDecorator<TQuery> : IQueryHandler<TQuery, int> where TQuery : IQuery<int>
    {
        private readonly IQueryHandler<TQuery, int> _inner;
        public TimesTwoDecorator(IQueryHandler<TQuery, int> inner) { _inner = inner; }
        public int Execute(TQuery query) => _inner.Execute(query) * 2;
    }

    [HandlerDecorator(Order = 2)]
    public class PlusOneDecorator<TQuery> : IQueryHandler<TQuery, int> where TQuery : IQuery<int>
    {
        private readonly IQueryHandler<TQuery, int> _inner;
        public PlusOneDecorator(IQueryHandler<TQuery, int> inner) { _inner = inner; }
        public int Execute(TQuery query) => _inner.Execute(query) + 1;
    }

    public class UpperCommand : BaseCommand, ICommand<string> { public string Text; }

    public class UpperCommandHandler : BaseCommandResultHandler<UpperCommand, string>
    {
        public UpperCommandHandler(ICommandResultStore store) : base(store) { }
        protected override string ExecuteInternal(UpperCommand command) => command.Text.ToUpperInvariant();
    }

    public class CountCommand : BaseCommand { public int Count; }

    public class CountCommandHandler : BaseCommandHandler<CountCommand>
    {
        protected override void ExecuteInternal(CountCommand command) => command.Count++;
    }

    public class CqrsTests
    {
        private static Container CreateContainer()
        {
            var container = new Container();
            container.Register<ICommandResultStore, CommandResultStore>(Lifestyle.Singleton);
            container.Register<IQueryProcessor, QueryProcessor>();
            container.Register<ICommandProcessor, CommandProcessor>();
            return container;
        }

        [Fact]
        public void AssemblyScan_RegistersHandlersAndOrderedDecorators_ProcessorsDispatchAndStoreResults()
        {
            var container = CreateContainer()
                .RegisterCommandQueryHandler(new[] { typeof(CqrsTests).Assembly }, t => t.Namespace == typeof(CqrsTests).Namespace);

            // Order 1 sits next to the handler, Order 2 outside: (3 * 2) + 1.
            Assert.Equal(7, container.GetInstance<IQueryProcessor>().Execute(new LengthQuery { Text = "abc" }));

            var upper = new UpperCommand { Text = "sellezo" };
            Assert.Equal("SELLEZO", container.GetInstance<ICommandProcessor>().Execute(upper));
            Assert.Equal("SELLEZO", container.GetInstance<ICommandResultStore>().GetResult(upper));
            Assert.Null(container.GetInstance<ICommandResultStore>().GetResult(new UpperCommand()));

            var count = new CountCommand();
            container.GetInstance<ICommandProcessor>().Execute(count);
            Assert.Equal(1, count.Count);
        }

        [Fact]
        public void SingleRegistration_AsEmployeeManagerUsesIt_AndMissingHandlerFails()
        {
            var container = CreateContainer()
                .RegisterQueryHandler<LengthQueryHandler>()
                .RegisterCommandHandler<UpperCommandHandler>();

            Assert.Equal(5, container.GetInstance<IQueryProcessor>().Execute(new LengthQuery { Text = "abcde" }));
            Assert.Equal("X", container.GetInstance<ICommandProcessor>().Execute(new UpperCommand { Text = "x" }));
            Assert.Throws<ActivationException>(() => container.GetInstance<ICommandProcessor>().Execute(new CountCommand()));
        }
    }
}
