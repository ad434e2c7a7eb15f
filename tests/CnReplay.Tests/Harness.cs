extern alias curvecap;
extern alias hud;
extern alias writer;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.Json;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Writes replays with the stand-in writer and runs the programs' own entry points on them.</summary>
internal static class Harness
{
    /// <summary>
    /// Walks up the parent directories from the test binaries until it finds the one that holds
    /// CnReplay.sln.
    /// </summary>
    public static readonly string Root = FindRoot(AppContext.BaseDirectory);
    /// <summary>
    /// Lazy, so the shared sample is written to disk only once per test process and every test
    /// reuses that file and its hash.
    /// </summary>
    public static readonly Lazy<Recording> Sample = new(() => Write(File.ReadAllText(Path.Combine(Root, "stubs", "sample.json"))));

    public static Recording Write(object description)
    {
        // A string is parsed as JSON text as it stands. Any other object, such as the tests'
        // anonymous objects, is serialized first, so a C# name like @class becomes the key
        // "class".
        using var document = JsonDocument.Parse(description as string ?? JsonSerializer.Serialize(description));
        var bytes = writer::ReplayWriter.ReplayFile.Write(document.RootElement);
        // A new Guid in each name keeps recordings written by different tests apart.
        var path = Path.Combine(Path.GetTempPath(), "cnreplay-" + Guid.NewGuid().ToString("N") + ".vrf");
        File.WriteAllBytes(path, bytes);
        // Sha is the lowercase hex SHA-256 of the written bytes, the same form that the programs
        // take as their second argument.
        return new(path, Convert.ToHexStringLower(SHA256.HashData(bytes)), bytes.Length);
    }

    public static Run Support(params string[] args) => Main(typeof(Program).Assembly, args);

    public static Run Curvecap(params string[] args) => Main(typeof(curvecap::SupportCapture).Assembly, args);

    public static Run Hud(params string[] args) => Main(typeof(hud::FoundationCapture).Assembly, args);

    public static (byte[] Data, int Bits) Bits(Action<writer::ReplayWriter.BitWriter> write)
    {
        var bits = new writer::ReplayWriter.BitWriter();
        write(bits);
        return (bits.ToArray(), bits.BitCount);
    }

    private static Run Main(Assembly program, string[] args)
    {
        var (output, error) = (Console.Out, Console.Error);
        var (stdout, stderr) = (new StringWriter(), new StringWriter());
        Console.SetOut(stdout);
        Console.SetError(stderr);
        try
        {
            // The argument array goes in as the single parameter of Main, and the result is cast
            // to int as the exit code. An exception thrown by Main reaches the caller wrapped in
            // TargetInvocationException.
            var exit = (int)program.EntryPoint!.Invoke(null, [args])!;
            // Every non-empty stdout line must be a JSON document. Stderr is kept as plain text
            // for the tests to match or parse.
            return new(exit, stdout.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line => JsonDocument.Parse(line).RootElement).ToArray(), stderr.ToString());
        }
        finally
        {
            // Restored in finally, so a throwing Main does not leave later tests writing into this
            // run's buffers.
            Console.SetOut(output);
            Console.SetError(error);
        }
    }

    private static string FindRoot(string directory) =>
        File.Exists(Path.Combine(directory, "CnReplay.sln")) ? directory : FindRoot(Path.GetDirectoryName(directory.TrimEnd(Path.DirectorySeparatorChar))!);
}

internal sealed record Recording(string Path, string Sha, long Bytes)
{
    /// <summary>
    /// The byte count as text, ready to pass as the third command-line argument.
    /// </summary>
    public string Length => Bytes.ToString();
}

internal sealed record Run(int Exit, JsonElement[] Rows, string Error)
{
    public JsonElement Last => Rows[^1];

    /// <summary>
    /// Distinct values of the key, in first-seen order. A row without the key adds "", which is why
    /// the preview test lists "" among its allowed kinds.
    /// </summary>
    public string[] Kinds(string key = "kind") => Rows.Select(row => row.TryGetProperty(key, out var kind) ? kind.GetString()! : "").Distinct().ToArray();

    /// <summary>
    /// Only rows whose value under the key is a JSON string equal to the given value are returned.
    /// </summary>
    public JsonElement[] Where(string key, string value) => Rows.Where(row => row.TryGetProperty(key, out var found) && found.ValueKind == JsonValueKind.String && found.GetString() == value).ToArray();
}
