using System;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;
using SimpleInjector;

namespace SYRATO.ModuleLoader_{
	public static class ModuleLoade{
		public static void LoadModules(this Container container, string path, string pattern){
			using (var dc = new DirectoryCatalog(path, pattern)){
				if (dc.LoadedFiles.Count == 0){
					throw new WrongPathOrPatternException("Unter dem angegeben Pfad: " + path + " oder mit dem angegeben Pattern " + pattern + " wurden keine Module gefunden.");
				}

				try{
					using (var aggregatedCatalog = new AggregateCatalog()){
						aggregatedCatalog.Catalogs.Add(dc);
						using (var componsitionContainer = new CompositionContainer(aggregatedCatalog)){
							RegisterModules(container, componsitionContainer);
						}
					}
				}

				catch (ReflectionTypeLoadException ex)
				{
					throw new TypeLoadException
					(
						ex.LoaderExceptions.Select(exception => exception.Message).Aggregate((a, b) => a + Environment.NewLine + b), ex
					);
				}
			}
		}

		private static void RegisterModules(Container container, CompositionContainer componsitionContainer){
			var buildImportDefinition = GetBuildImportDefinition();
			var exports = componsitionContainer.GetExports(buildImportDefinition);
			foreach (IModuleInit module in exports.Select(export => export.Value).OfType<IModuleInit>()){
				module.Initialize(container);
			}
		}

		private static ImportDefinition GetBuildImportDefinition() {
			return new ImportDefinition(def => true, typeof (IModuleInit).FullName,
				ImportCardinality.ZeroOrMore, false, false);
		}
	}

	[Serializable]
	public class WrongPathOrPatternException : Exception{
		public WrongPathOrPatternException(){}

		public WrongPathOrPatternException(string message) : base(message){}

		public WrongPathOrPatternException(string format, params object[] args) : base(string.Format(format, args)){}

		public WrongPathOrPatternException(string message, Exception innerException) : base(message, innerException){}

		public WrongPathOrPatternException(string format, Exception innerException, params object[] args)
			: base(string.Format(format, args), innerException){}

        #if (!PocketPC && !SILVERLIGHT)
		protected WrongPathOrPatternException(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context) : base(info, context){}
		#endif // (!PocketPC && !SILVERLIGHT)
	}
}
