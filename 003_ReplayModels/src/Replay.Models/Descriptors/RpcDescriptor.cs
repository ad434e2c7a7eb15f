namespace Replay.Models.Descriptors;

/// <summary>One function of a class-net-cache: how its parameters are decoded.</summary>
public sealed class RpcDescriptor
{
    public string Name { get; init; } = "";

    public string FunctionExportPath { get; init; } = "";

    /// <summary>The handle pinned by the descriptor; null when the function is found by its name.</summary>
    public uint? Handle { get; init; }

    public ExportCategory Categories { get; init; }

    public ExportGroupDescriptor? ParameterDescriptor { get; init; }

    public IRpcDecoderDescriptor? Decoder { get; init; }
}

/// <summary>The remote functions of a class, under the class path with the "_ClassNetCache" suffix.</summary>
public sealed class ClassNetCacheDescriptor(string path, IEnumerable<RpcDescriptor> functionFields, FieldStreamGrammar grammar = FieldStreamGrammar.ClassNetCache)
    : ExportGroupDescriptor(path, ExportCategory.Rpcs, ExportGroupKind.ClassNetCache, grammar, null, null, [])
{
    public IReadOnlyList<RpcDescriptor> FunctionFields { get; } = functionFields.ToArray();
}
