/*
 * Keeps export group descriptors and class-net-cache descriptors in separate ordinal maps keyed by
 * Path, and Add routes each descriptor by its runtime type. FindExportGroup first maps a subobject
 * name to its class path, then tries that path as given, then one alias from PathAliasProvider.
 * FindClassNetCache does the same but skips the subobject step.
 */
namespace Replay.Models.Descriptors;

/// <summary>
/// The descriptors a reader decodes with, keyed by path. Adding a descriptor under a path that is taken replaces it.
/// Paths are found as given, as a subobject name's class path, or through the alias provider.
/// </summary>
public sealed class DescriptorCatalog
{
    /// <summary>
    /// Add stores a new definition wrapped around the passed definition's Baseline, not the passed
    /// definition object itself.
    /// </summary>
    private readonly Dictionary<string, DescriptorDefinition<ExportGroupDescriptor>> _groups = new(StringComparer.Ordinal);
    private readonly Dictionary<string, DescriptorDefinition<ClassNetCacheDescriptor>> _caches = new(StringComparer.Ordinal);
    /// <summary>
    /// Maps a subobject name to its class path; a later AddSubobjectClassPath for the same name
    /// overwrites the earlier one.
    /// </summary>
    private readonly Dictionary<string, string> _subobjects = new(StringComparer.Ordinal);

    /// <summary>
    /// Consulted only after the direct lookup misses; null turns alias lookup off.
    /// </summary>
    public IReplayPathAliasProvider? PathAliasProvider { get; set; }

    public IReadOnlyDictionary<string, string> SubobjectClassPaths => _subobjects;

    public IEnumerable<DescriptorDefinition<ExportGroupDescriptor>> ExportGroupDefinitions => _groups.Values;

    public IEnumerable<DescriptorDefinition<ClassNetCacheDescriptor>> ClassNetCacheDefinitions => _caches.Values;

    public IEnumerable<ClassNetCacheDescriptor> ClassNetCacheDescriptors => _caches.Values.Select(definition => definition.Baseline);

    public void AddSubobjectClassPath(string subobjectName, string classPath) => _subobjects[subobjectName] = classPath;

    public void Add(ExportGroupDescriptor descriptor) => Add(new DescriptorDefinition<ExportGroupDescriptor>(descriptor));

    public void Add<TDescriptor>(DescriptorDefinition<TDescriptor> definition)
        where TDescriptor : ExportGroupDescriptor
    {
        // The check is on the runtime type, so a ClassNetCacheDescriptor added through
        // Add(ExportGroupDescriptor) still goes to _caches and is never returned by
        // FindExportGroup.
        if (definition.Baseline is ClassNetCacheDescriptor cache)
        {
            _caches[cache.Path] = new(cache);
        }
        else
        {
            _groups[definition.Baseline.Path] = new(definition.Baseline);
        }
    }

    /// <summary>A subobject name's class path; any other path as it is.</summary>
    public string ResolvePath(string path) => _subobjects.GetValueOrDefault(path, path);

    public ExportGroupDescriptor? FindExportGroup(string path) => Find(_groups, ResolvePath(path));

    /// <summary>
    /// No ResolvePath here, so a subobject name is not mapped to its class path for caches.
    /// </summary>
    public ClassNetCacheDescriptor? FindClassNetCache(string path) => Find(_caches, path);

    /// <summary>
    /// Takes at most one alias hop: the alternate path's own alias is not followed.
    /// </summary>
    private TDescriptor? Find<TDescriptor>(Dictionary<string, DescriptorDefinition<TDescriptor>> definitions, string path)
        where TDescriptor : ExportGroupDescriptor =>
        definitions.TryGetValue(path, out var found)
        || PathAliasProvider?.GetAlternatePath(path) is { } alternate && definitions.TryGetValue(alternate, out found)
            ? found.Baseline
            : null;
}

public sealed class DescriptorDefinition<TDescriptor>(TDescriptor baseline)
    where TDescriptor : ExportGroupDescriptor
{
    public TDescriptor Baseline { get; } = baseline;

    /// <summary>
    /// Builds a new definition around whatever the selector returns for Baseline.
    /// </summary>
    public DescriptorDefinition<TResult> Select<TResult>(Func<TDescriptor, TResult> selector)
        where TResult : ExportGroupDescriptor => new(selector(Baseline));
}
