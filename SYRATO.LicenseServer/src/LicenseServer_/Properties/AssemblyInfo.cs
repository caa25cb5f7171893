using System.Runtime.CompilerServices;

// The tests give the assignment rules a licence contingent of their own (ILicenseContingent is internal).
[assembly: InternalsVisibleTo("ServerModules.Tests")]
