using System.Runtime.CompilerServices;

// The processors of SYRATO.CQRS call the internal handlers through "dynamic"; the runtime binder
// reaches them only when this assembly's internals are visible to SYRATO.CQRS.
[assembly: InternalsVisibleTo("SYRATO.CQRS")]
