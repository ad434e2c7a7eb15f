/*
 * Replays a recording only up to the end of a checked set of round windows, then writes the
 * collected observation rows and a completion record as JSON lines; it also keeps a bounded map
 * from exported net GUIDs to object paths for picking effect assets. Read checks the window shape,
 * reads metadata to confirm branch and support, rewinds, and runs the full read through a
 * SelectedPrefixReader sink. That sink forwards events to the consumer until a boundary event
 * appears, then throws WindowEnded, which Read catches as its only success path.
 * SourceEffectAssetPaths must receive exports through Observe before For, Selected or Hints can
 * follow their chains.
 */
using System.Buffers.Binary;
using System.Text;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Replay.Encoding.Archives;
using Replay.Models.Descriptors;
using Replay.Models.Events;
using Microsoft.Extensions.Logging;
using Replay.Valorant;
using Replay.Valorant.Events;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>Streams one contiguous round prefix through focused facts and stops at the first proven next-round event.</summary>
sealed class SelectedPrefixReader : Replay.Models.Events.IReplayEventSink
{
    /// <summary>
    /// Exclusive stop time in milliseconds; Read sets it to the last window's EndMs.
    /// </summary>
    private readonly int endMs;
    private readonly Replay.Models.Events.IReplayEventSink consumer;

    public SelectedPrefixReader(int endMs, Replay.Models.Events.IReplayEventSink consumer)
    {
        this.endMs = endMs;
        this.consumer = consumer;
    }

    public void Emit(Replay.Models.Events.ReplayEvent ev)
    {
        var ms = Milliseconds(ev.TimeSeconds);
        // Only these four kinds at or past endMs end the read; any other kind with a later time
        // still reaches the consumer.
        if (ms >= endMs
            && (ev is Replay.Models.Events.ActorSpawned || ev is Replay.Models.Events.ExportGroupReceived
                || ev is Replay.Models.Events.RpcReceived || ev is Replay.Models.Events.ActorClosed))
            throw new WindowEnded(ms, ev.PacketId);
        consumer.Emit(ev);
    }

    /// <summary>
    /// Halves of a millisecond round away from zero, so a product of 1234.5 gives 1235 and -1234.5
    /// gives -1235; the checked cast throws OverflowException outside the int range.
    /// </summary>
    public static int Milliseconds(float seconds) => checked((int)Math.Round(seconds * 1000d, MidpointRounding.AwayFromZero));

    public static int Read(Stream input, ReadWindow[] windows, string sample, string revision, string branch, string schema,
        Replay.Models.Events.IReplayEventSink consumer, List<Observation> rows, Replay.Models.Descriptors.ParseProfile profile,
        Replay.Models.Descriptors.DescriptorCatalog? catalog = null, int maximumEndMs = 240000,
        bool selectedLateWindow = false, bool disjointWindows = false)
    {
        // Shape one: a single late window for a round above 1, starting after zero and spanning at
        // most 180000 ms.
        var leadingWindowOffset =
            selectedLateWindow && maximumEndMs <= 1250000 && windows.Length == 1
            && windows[0].Round > 1 && windows[0].StartMs > 0 && windows[0].EndMs - windows[0].StartMs <= 180000;
        // Shape two: opening windows numbered 1, 2, 3 and so on, each starting exactly where the
        // previous one ended, e.g. 0–100000 then 100000–190000.
        var activationOpeningWindows =
            !selectedLateWindow && maximumEndMs <= 300000 && windows.Length > 0
            && windows[0].Round == 1 && !windows.Where((w, i) => w.Round != i + 1 || (i > 0 && windows[i - 1].EndMs != w.StartMs)).Any();
        // Shape three: 1 to 40 disjoint late windows, each at most 180000 ms long, with strictly
        // rising rounds and no overlap with the previous window.
        var disjointLateWindows =
            disjointWindows && selectedLateWindow && maximumEndMs <= 3600000 && windows.Length is > 0 and <= 40
            && windows.All(w => w.Round >= 1 && w.StartMs > 0 && w.EndMs > w.StartMs && w.EndMs - w.StartMs <= 180000)
            && !windows.Where((w, i) => i > 0 && (w.Round <= windows[i - 1].Round || w.StartMs < windows[i - 1].EndMs)).Any();
        // An empty array fails all three shapes, so the throw happens before windows[^1] is read.
        if (!(leadingWindowOffset || activationOpeningWindows || disjointLateWindows) || windows[^1].EndMs > maximumEndMs) throw new InvalidDataException("Expected a bounded, contiguous opening round selection.");
        // The sink stops at the last window's end, so the read covers the whole selection from the
        // recording's start.
        var reader = new Replay.Valorant.ValorantReplayReader(null, new SelectedPrefixReader(windows[^1].EndMs, consumer), profile, catalog);
        using var archive = new Replay.Encoding.Archives.FBinaryArchive(input);
        var metadata = reader.ReadMetadata(archive);
        if (metadata.ReplayVersion.Branch != branch || metadata.FullParseSupportStatus != Replay.Valorant.ValorantReplaySupportStatus.Supported) throw new InvalidDataException("Different branch or unsupported replay container.");
        // Metadata reading moves the archive position, so the main read starts again from offset
        // zero.
        archive.Seek(0);
        try { reader.Read(archive); }
        catch (WindowEnded ended)
        {
            // Web defaults give camelCase names, and nulls are dropped, so assetBounded and
            // disjointEpisodes appear only for late selections and disjointWindows only when
            // requested.
            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web) { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };
            // Rows are written in TimeMs order, with Packet breaking ties.
            foreach (var row in rows.OrderBy(r => r.TimeMs).ThenBy(r => r.Packet)) Console.WriteLine(JsonSerializer.Serialize(row, options));
            Console.WriteLine(JsonSerializer.Serialize(new
            {
                kind = "complete", schema, revision, branch, sample, windows,
                startMs = windows[0].StartMs, endMs = windows[^1].EndMs,
                stop = "SelectedPrefixComplete", observedMs = ended.TimeMs, packet = ended.Packet, emitted = rows.Count,
                assetBounded = selectedLateWindow ? 0 : (int?)null, disjointEpisodes = selectedLateWindow ? true : (bool?)null,
                disjointWindows = disjointWindows ? true : (bool?)null
            }, options));
            return 0;
        }
        // Reaching this line means the whole recording was read without any boundary event at or
        // past the end time.
        throw new InvalidDataException("The recording ended before a native event certified the selected boundary.");
    }

    /// <summary>
    /// Carries the time and packet of the event that crossed the boundary out of the reader's call
    /// stack to Read.
    /// </summary>
    private sealed class WindowEnded(int timeMs, int packet) : Exception { public int TimeMs { get; } = timeMs; public int Packet { get; } = packet; }
}

/// <summary>Preserves direct object paths from repeated export objects and their observed outer chains.</summary>
sealed class SourceEffectAssetPaths
{
    /// <summary>
    /// Maps each exported GUID to its object path and the GUID of its outer object; a later export
    /// for the same GUID replaces the earlier one.
    /// </summary>
    private readonly Dictionary<uint, (string Path, uint Outer)> exports = new();

    internal void Observe(Replay.Models.Events.NetGuidExported export)
    {
        // New GUIDs are refused once 65536 are stored, but existing ones can still be updated.
        if (exports.Count >= 65536 && !exports.ContainsKey(export.NetGuid)) throw new InvalidDataException("Effect path export budget exceeded.");
        exports[export.NetGuid] = (export.Path, export.OuterNetGuid);
    }

    internal Dictionary<string, string> For(uint guid)
    {
        var output = new Dictionary<string, string>();
        var seen = new HashSet<uint>();
        // The walk stops at GUID 0, an unknown GUID, a repeated GUID in a cycle, or after 16
        // entries; for 5 → path A with outer 9, then 9 → path B with outer 0, the result holds
        // EffectContainer/5 = A and EffectContainer/9 = B.
        while (guid > 0 && seen.Add(guid) && seen.Count <= 16 && exports.TryGetValue(guid, out var endpoint))
        {
            output[$"EffectContainer/{guid}"] = endpoint.Path;
            guid = endpoint.Outer;
        }
        return output;
    }

    /// <summary>
    /// For "/Game/FX/Foo.Default__Foo_C" this keeps the text after the last slash, then the text
    /// after its last dot, and strips the prefix, giving "Foo_C".
    /// </summary>
    private static string AssetName(string path)
    {
        var name = path[(path.LastIndexOf('/') + 1)..];
        var dot = name.LastIndexOf('.');
        if (dot >= 0) name = name[(dot + 1)..];
        if (name.StartsWith("Default__", StringComparison.Ordinal)) name = name["Default__".Length..];
        return name;
    }

    /// <summary>
    /// Cuts at the first dot after the last slash, so "/Game/FX/Foo.Foo_C" gives "/Game/FX/Foo"; a
    /// path with no such dot is returned whole.
    /// </summary>
    private static string Package(string path)
    {
        var dot = path.IndexOf('.', path.LastIndexOf('/') + 1);
        return dot >= 0 ? path[..dot] : path;
    }

    private static string WithoutClassSuffix(string name) => name.EndsWith("_C", StringComparison.Ordinal) ? name[..^2] : name;

    internal static bool Selected(string path, IReadOnlySet<string> exact, IReadOnlyList<string> prefixes)
    {
        if (exact.Contains(path)) return true;
        var name = AssetName(path);
        // A rooted owner matches any rooted path in the same package and is never compared by
        // name; other owners match when the asset names agree once "_C" is removed, so "Foo_C"
        // matches ".../X.Default__Foo".
        foreach (var owner in exact)
        {
            if (owner.StartsWith("/", StringComparison.Ordinal))
            {
                if (!path.StartsWith("/", StringComparison.Ordinal) || Package(path) != Package(owner)) continue;
                return true;
            }
            if (WithoutClassSuffix(name) == WithoutClassSuffix(AssetName(owner))) return true;
        }
        // Rooted prefixes test the full path, and other prefixes test only the asset name.
        return prefixes.Any(prefix => prefix.StartsWith("/", StringComparison.Ordinal)
            ? path.StartsWith(prefix, StringComparison.Ordinal)
            : name.StartsWith(prefix, StringComparison.Ordinal));
    }

    /// <summary>
    /// True when any path along the GUID's outer chain is selected.
    /// </summary>
    internal bool Selected(uint guid, IReadOnlySet<string> exact, IReadOnlyList<string> prefixes) =>
        For(guid).Values.Any(path => Selected(path, exact, prefixes));

    /// <summary>
    /// Lists up to 512 matching exports in GUID order; with no terms nothing matches, and since
    /// evaluation is deferred, the map is read only when the result is enumerated.
    /// </summary>
    internal IEnumerable<(uint Guid, string Path, uint OuterGuid)> Hints(string[] terms) =>
        exports.Where(entry => (entry.Value.Path.StartsWith("/Game/", StringComparison.Ordinal)
                || entry.Value.Path.StartsWith("FXC_", StringComparison.Ordinal)
                || entry.Value.Path.StartsWith("Default__FXC_", StringComparison.Ordinal))
            && terms.Any(term => entry.Value.Path.Contains(term, StringComparison.OrdinalIgnoreCase)))
        .OrderBy(entry => entry.Key)
        .Select(entry => (entry.Key, entry.Value.Path, entry.Value.Outer))
        .Take(512);
}

/// <summary>Source-side contract where a selected actor or its declared support actor supplies the motion-control payload.</summary>
/// <param name="Path">Actor or declared support-actor endpoint.</param>
/// <param name="Kind">Output kind.</param>
/// <param name="StopHandle">Source-local control timeline handle.</param>
/// <param name="EffectPaths">Distinct direct effect object paths; never recovered from a concrete-class name.</param>
/// <param name="ReferenceFields">Native payload fields containing a selected effect object.</param>
/// <param name="FlagFields">Native payload bits that already select the reference function.</param>
/// <param name="EffectPathProof">Whether a same-field path and its declared method prove the reference.</param>
/// <param name="EffectPrefixes">Decoder-neutral direct path prefixes retained independent of a concrete class.</param>
/// <param name="PhaseFunctions">Named native visual phases; not gameplay semantics.</param>
/// <param name="DoubleFields">Numeric options joined to a selected phase.</param>
/// <param name="ParameterFunctions">Named native methods retaining one scalar or vector operand.</param>
/// <param name="VectorFields">Named vector options retained with the distinct effect path.</param>
sealed record SourceMotionBinding(string Path, string Kind, uint? StopHandle = null, string[]? EffectPaths = null, string[]? ReferenceFields = null, string[]? FlagFields = null, bool EffectPathProof = false, string[]? EffectPrefixes = null, string[]? PhaseFunctions = null, string[]? DoubleFields = null, string[]? ParameterFunctions = null, string[]? VectorFields = null);
