// Stand-in tooling: writes the stand-in's own replay files from a JSON description; see stubs/README.md.
using System.Security.Cryptography;
using System.Text.Json;
using ReplayWriter;

if (args.Length != 2)
{
    Console.Error.WriteLine("Usage: ReplayWriter <description.json> <out.vrf>");
    return 1;
}

byte[] replay;
try
{
    using var description = JsonDocument.Parse(File.ReadAllBytes(args[0]));
    replay = ReplayFile.Write(description.RootElement);
    File.WriteAllBytes(args[1], replay);
}
catch (Exception error)
{
    Console.Error.WriteLine($"ReplayWriter: {error.Message}");
    return 1;
}

Console.WriteLine(Convert.ToHexStringLower(SHA256.HashData(replay)));
Console.WriteLine(replay.Length);
return 0;
