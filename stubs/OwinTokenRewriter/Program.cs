// Build tool: rewrite <in.dll> <out.dll> <assemblyName>...
// Writes a copy of in.dll whose references to the named assemblies have no public key token (Mono.Cecil).
using Mono.Cecil;

var names = new HashSet<string>(args.Skip(2));
var temporary = args[1] + "." + Environment.ProcessId + ".tmp";
using (var module = ModuleDefinition.ReadModule(args[0]))
{
    foreach (var reference in module.AssemblyReferences.Where(x => names.Contains(x.Name)))
    {
        Console.WriteLine($"{Path.GetFileName(args[0])}: {reference.FullName} -> PublicKeyToken=null");
        reference.PublicKeyToken = Array.Empty<byte>();
    }

    module.Write(temporary);
}

File.Move(temporary, args[1], true);
