namespace Replay.Models.Descriptors;

/// <summary>What a reader decodes: the enabled categories, and optionally only some paths and field names.</summary>
public sealed class ParseProfile
{
    public static ParseProfile Default { get; } = new();

    public ExportCategory EnabledCategories { get; init; } = ExportCategory.Any;

    /// <summary>Export group, class-net-cache and function paths to decode; null for all.</summary>
    public IReadOnlySet<string>? IncludedPaths { get; init; }

    /// <summary>Field, parameter and function names to decode; null for all.</summary>
    public IReadOnlyCollection<string>? IncludedFields { get; init; }

    /// <summary>Also read the fields of disabled categories into the events' field lists.</summary>
    public bool CaptureDiagnosticFields { get; init; }

    public bool Enables(ExportCategory categories) => (EnabledCategories & categories) != 0;

    public bool Includes(string path) => IncludedPaths is null || IncludedPaths.Contains(path);

    public bool IncludesField(string name) => IncludedFields is null || IncludedFields.Contains(name);
}
