// Build tool: EventingReaderRedirect <assembly>...
// Rewrites each assembly whose type references to System.Diagnostics.Eventing.Reader.* point at System.Core so that
// they point at System.Diagnostics.Eventing.Reader.Files (Mono.Cecil); other assemblies stay untouched.
using Mono.Cecil;

const string Namespace = "System.Diagnostics.Eventing.Reader";
var standIn = new AssemblyNameReference("System.Diagnostics.Eventing.Reader.Files", new Version(0, 0, 0, 0));

foreach (var path in args)
{
    var temporary = path + "." + Environment.ProcessId + ".tmp";
    using (var module = ModuleDefinition.ReadModule(path))
    {
        var references = module.GetTypeReferences()
            .Where(x => x.Namespace == Namespace && x.Scope is AssemblyNameReference { Name: "System.Core" })
            .ToList();
        if (references.Count == 0)
        {
            continue;
        }

        var scope = module.AssemblyReferences.FirstOrDefault(x => x.Name == standIn.Name);
        if (scope == null)
        {
            scope = standIn;
            module.AssemblyReferences.Add(scope);
        }

        foreach (var reference in references)
        {
            reference.Scope = scope;
        }

        Console.WriteLine($"{Path.GetFileName(path)}: {references.Count} type references -> {standIn.Name}");
        module.Write(temporary);
    }

    File.Move(temporary, path, true);
}
