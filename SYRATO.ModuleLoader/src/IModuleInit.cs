/*
 * Contract each loaded module implements to register its services into a SimpleInjector container.
 */
using SimpleInjector;

namespace SYRATO.ModuleLoader_{
	public interface IModuleInit{
		/// <summary>
		/// Receives the caller's container; registrations added here go into it.
		/// </summary>
		void Initialize(Container container);
	}
}
