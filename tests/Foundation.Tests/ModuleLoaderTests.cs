using System.ComponentModel.Composition;
using System.IO;
using SimpleInjector;
using SYRATO.ModuleLoader_;
using Xunit;

namespace Foundation.Tests
{
    public class LoadedByModule { }

    [Export(typeof(IModuleInit))]
    public class TestModuleInit : IModuleInit
    {
        public void Initialize(Container container) => container.Register<LoadedByModule>();
    }

    public class ModuleLoaderTests
    {
        private static readonly string Folder = Path.GetDirectoryName(typeof(ModuleLoaderTests).Assembly.Location);

        [Fact]
        public void LoadModules_InitializesExportedModulesOfMatchingFiles()
        {
            var container = new Container();
            container.LoadModules(Folder, "Foundation.Tests.dll");
            Assert.NotNull(container.GetInstance<LoadedByModule>());
        }

        [Fact]
        public void LoadModules_NoMatchingFile_Throws()
        {
            var ex = Assert.Throws<WrongPathOrPatternException>(() => new Container().LoadModules(Folder, "SYRATO.Nichts*.dll"));
            Assert.Contains("keine Module gefunden", ex.Message);
        }
    }
}
