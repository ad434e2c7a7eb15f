/*
 * Validates a replay file against an expected byte size and SHA-256, then hands it to one of
 * several window readers chosen by kind and returns that reader's exit code. Selection accepts
 * either a six-argument "--selected" form (path, kind, hash, size, round windows) or a short form
 * that fixes hash and size and yields one round-0 window. Kinds with no dedicated reader go
 * through ValorantReplayReader, which feeds a SelectedRoundWindow. Those kinds print each
 * observation as a JSON line ordered by time and packet, then a completion summary.
 * CnHushProjectile extends the default descriptor catalog with a second projectile class, and any
 * exception becomes a stderr line and exit code 1.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using Replay.Models.Descriptors;
using Replay.Valorant;
using Replay.Valorant.Distributed;
using Replay.Valorant.Events;

static class Program
{
    public const string Revision = "157f376b26bedc58e996b8bd9d3ea50adeac5aaa";
    /// <summary>
    /// Passed to every reader, and on the generic path compared against the branch in the replay
    /// metadata.
    /// </summary>
    private const string Branch = "++Ares-Core+release-china-13.09";
    /// <summary>
    /// Expected hash for the short argument form, paired with the 72,518,826-byte size on the
    /// short-form return.
    /// </summary>
    private const string LegacySample = "1785efc767fd2b2182169b7d0d51dac673bd26544e6c109f1a477d3565bfd7c6";

    /// <summary>
    /// Returns the file path, kind, expected hash, expected size and ordered round windows, and
    /// throws ArgumentException on any malformed input.
    /// </summary>
    private static (string Path, string Kind, string Hash, long Bytes, ReadWindow[] Windows) Selection(string[] args)
    {
        if (args.Length == 6 && args[0] == "--selected")
        {
            var allowed = new HashSet<string>(StringComparer.Ordinal) { "arrows", "motion", "recon", "dizzy", "curveball", "gatecrash", "flashdrive", "dizzy-rest", "kayo-knife", "summit-flashes", "gekko-recovery", "hush-redirect", "displacement", "wingman-rest", "flash-origin", "paranoia", "fragment", "prowler", "fakeout", "wingman", "gatecrash-stationary", "dizzy-round", "flash-origin-rest", "curveball-match" };
            var kind = args[2];
            // The hash must be exactly 64 lowercase hex characters to match
            // Convert.ToHexStringLower in Main, and the size must lie in 1..268,435,456.
            if (!allowed.Contains(kind) || args[3].Length != 64 || args[3].Any(static character => !char.IsAsciiHexDigitLower(character)) ||
                !long.TryParse(args[4], CultureInfo.InvariantCulture, out var bytes) || bytes is <= 0 or > 268_435_456 || args[5].Length > 4096)
                throw new ArgumentException("Invalid local replay selection.");
            var windows = new List<ReadWindow>();
            // An empty list splits into one empty entry, which fails the three-part check, so at
            // least one window always comes back and Main can index Windows[0] and Windows[^1].
            foreach (var entry in args[5].Split(','))
            {
                var round = entry.Split(':');
                // Round numbers must strictly increase, and a window may start exactly where the
                // previous one ended: "3:1000:5000,4:5000:9000" passes, while
                // "3:1000:5000,4:4999:9000" throws. The count check runs before each add, so a
                // 41st entry throws.
                if (windows.Count >= 40 || round.Length is not 3 || !int.TryParse(round[0], out var number) || !int.TryParse(round[1], out var start) ||
                    !int.TryParse(round[2], out var end) || number < 1 || start < 0 || end <= start || end - start > 480_000 ||
                    windows.Count > 0 && (number <= windows[^1].Round || start < windows[^1].EndMs))
                    throw new ArgumentException("Invalid or overlapping round windows.");
                windows.Add(new(number, start, end));
            }
            return (args[1], args[2], args[3], bytes, [.. windows]);
        }
        // Short form is path, start, end and an optional kind that defaults to arrows and is
        // limited to arrows, recon or curveball.
        var selectedKind = args.Length == 4 ? args[3] : "arrows";
        if (args.Length is not 3 and not 4 || selectedKind is not ("arrows" or "recon" or "curveball") || !int.TryParse(args[1], out var legacyStart) || !int.TryParse(args[2], out var legacyEnd) ||
            legacyStart < 0 || legacyEnd <= legacyStart || legacyEnd - legacyStart > 480_000)
            throw new ArgumentException("Expected a selected VRF and bounded replay-time windows.");
        // Round 0 occurs only here, because the six-argument form requires round numbers of at
        // least 1.
        return (args[0], selectedKind, LegacySample, 72_518_826, [new(0, legacyStart, legacyEnd)]);
    }

    private static int Main(string[] args)
    {
        try
        {
            // Stays null unless the eight-argument motion form supplies classes.
            string[]? motion = null;
            // The class list is pulled out first and args trimmed to six, so Selection only ever
            // sees its normal six-argument form.
            if (args.Length == 8 && args[0] == "--selected" && args[2] == "motion" && args[6] == "--classes")
            {
                if (args[7].Length > 16_384)
                    throw new ArgumentException("Motion selection is too large.");
                // A JSON literal null deserializes to null and is rejected here.
                motion = JsonSerializer.Deserialize<string[]>(args[7]) ?? throw new ArgumentException("Missing motion classes.");
                args = args[..6];
            }
            var selected = Selection(args);
            using var input = new FileStream(selected.Path, FileMode.Open, FileAccess.Read, FileShare.Read);
            // The || short-circuits, so a size mismatch rejects the file without hashing it.
            if (input.Length != selected.Bytes || Convert.ToHexStringLower(SHA256.HashData(input)) != selected.Hash)
                throw new InvalidDataException("Unsupported source identity.");
            // Hashing read the stream to its end, so it is rewound before any reader parses it.
            input.Position = 0;
            if (selected.Kind == "motion")
            {
                return SourceMotionWindow.Read(input, selected.Windows, selected.Hash, Revision, Branch, motion);
            }
            if (selected.Kind == "fragment")
            {
                // The final flag is true only when more than one round window was given.
                return FragmentWindow.Read(input, selected.Windows, selected.Hash, Revision, Branch, selected.Windows.Length > 1);
            }
            if (selected.Kind == "kayo-knife")
            {
                return KnifeWindow.Read(input, selected.Windows, selected.Hash, Revision, Branch, selected.Windows.Length > 1);
            }
            if (selected.Kind is "flash-origin" or "flash-origin-rest")
            {
                // The flag separates flash-origin-rest from flash-origin.
                return FlashEffectWindow.Read(input, selected.Windows, selected.Hash, Revision, Branch, selected.Kind == "flash-origin-rest");
            }
            if (selected.Kind == "displacement")
            {
                return DisplacementWindow.Read(input, selected.Windows, selected.Hash, Revision, Branch);
            }
            if (selected.Kind == "paranoia")
            {
                return ParanoiaWindow.Read(input, selected.Windows, selected.Hash, Revision, Branch);
            }
            if (selected.Kind == "prowler")
            {
                // The three flags vary by kind: gatecrash-stationary, wingman, dizzy-round and
                // both -rest kinds set the first, gekko-recovery alone sets the second, and only
                // the -rest kinds set the third.
                return PawnAbilityWindow.Read(input, selected.Windows, selected.Hash, Revision, Branch, PawnAbilityKind.Prowler, false, false, false);
            }
            if (selected.Kind == "fakeout")
            {
                return PawnAbilityWindow.Read(input, selected.Windows, selected.Hash, Revision, Branch, PawnAbilityKind.Fakeout, false, false, false);
            }
            if (selected.Kind == "gatecrash")
            {
                return PawnAbilityWindow.Read(input, selected.Windows, selected.Hash, Revision, Branch, PawnAbilityKind.Gatecrash, false, false, false);
            }
            if (selected.Kind == "gatecrash-stationary")
            {
                return PawnAbilityWindow.Read(input, selected.Windows, selected.Hash, Revision, Branch, PawnAbilityKind.Gatecrash, true, false, false);
            }
            if (selected.Kind == "wingman")
            {
                return PawnAbilityWindow.Read(input, selected.Windows, selected.Hash, Revision, Branch, PawnAbilityKind.Wingman, true, false, false);
            }
            if (selected.Kind == "dizzy")
            {
                return PawnAbilityWindow.Read(input, selected.Windows, selected.Hash, Revision, Branch, PawnAbilityKind.Dizzy, false, false, false);
            }
            if (selected.Kind == "gekko-recovery")
            {
                return PawnAbilityWindow.Read(input, selected.Windows, selected.Hash, Revision, Branch, PawnAbilityKind.Dizzy, false, true, false);
            }
            if (selected.Kind == "dizzy-round")
            {
                return PawnAbilityWindow.Read(input, selected.Windows, selected.Hash, Revision, Branch, PawnAbilityKind.Dizzy, true, false, false);
            }
            if (selected.Kind == "wingman-rest")
            {
                return PawnAbilityWindow.Read(input, selected.Windows, selected.Hash, Revision, Branch, PawnAbilityKind.Wingman, true, false, true);
            }
            if (selected.Kind == "dizzy-rest")
            {
                return PawnAbilityWindow.Read(input, selected.Windows, selected.Hash, Revision, Branch, PawnAbilityKind.Dizzy, true, false, true);
            }
            // Only arrows, recon, curveball, flashdrive, summit-flashes, hush-redirect and
            // curveball-match get here. Observations gathered through the enricher are read back
            // from round afterwards.
            var round = new SelectedRoundWindow(selected.Windows, selected.Kind);
            var events = new ValorantEventEnricher(round);
            if (selected.Kind == "curveball-match")
            {
                return SelectedPrefixReader.Read(input, selected.Windows, selected.Hash, Revision, Branch, "vector-cn-curveball-match-v1", events, round.Observations, round.Profile, null, 3_600_000, true, true);
            }
            var reader = new ValorantReplayReader(events: events, supportProfile: round.Profile,
                descriptorCatalog: selected.Kind == "hush-redirect" ? CnHushProjectile.Catalog() : null);
            var result = reader.Read(input);
            // Rejection happens before anything is printed, so a mismatched recording produces no
            // partial observation lines.
            if (result.Metadata.ReplayVersion.Branch != Branch || result.Metadata.FullParseSupportStatus != ValorantReplaySupportStatus.Supported)
                throw new InvalidDataException("The selected recording did not match the supported CN branch.");
            // Called only after the metadata checks pass and before the observations are printed.
            events.Complete();
            // Web defaults give camelCase names, and null properties are omitted from every line.
            var json = new JsonSerializerOptions(JsonSerializerDefaults.Web)
            {
                DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
            };
            // Sorting by TimeMs, then Packet, keeps the output order stable however the
            // observations were collected.
            foreach (var observation in round.Observations.OrderBy(static row => row.TimeMs).ThenBy(static row => row.Packet))
                Console.WriteLine(JsonSerializer.Serialize(observation, json));
            // Arrows falls to the default label. Curveball-match returned earlier and never
            // reaches this switch.
            var type = selected.Kind switch { "recon" => "vector-cn-recon-window-v1", "curveball" => "vector-cn-curveball-window-v1", "flashdrive" => "vector-cn-flashdrive-windows-v1", "summit-flashes" => "vector-cn-summit-flashes-v1", "hush-redirect" => "vector-cn-hush-redirect-v1", _ => "vector-cn-sova-window-v1" };
            // The summary is always the last stdout line. diagnosticCodes counts diagnostics per
            // code name, so two diagnostics sharing a code appear as that code mapped to 2.
            Console.WriteLine(JsonSerializer.Serialize(new
            {
                type = "complete",
                kind = type,
                revision = Revision,
                branch = Branch,
                sha256 = selected.Hash,
                startTime = selected.Windows[0].StartMs,
                endTime = selected.Windows[^1].EndMs,
                roundWindows = selected.Windows,
                status = result.Status.ToString(),
                totalDiagnostics = result.TotalDiagnosticCount,
                suppressedDiagnostics = result.SuppressedDiagnosticCount,
                diagnosticCodes = result.Diagnostics.GroupBy(static d => d.Code.ToString()).ToDictionary(static g => g.Key, static g => g.Count()),
                packets = result.PacketStats.PacketCount,
                observations = round.Observations.Count,
            }, json));
            return 0;
        }
        catch (Exception error)
        {
            // Only the exception type name and message are written, with no stack trace.
            Console.Error.WriteLine(error.GetType().Name + ": " + error.Message);
            return 1;
        }
    }
}

/// <summary>
/// Names of the normal and prepared projectile classes, plus registration of the prepared class in
/// a descriptor catalog.
/// </summary>
static class CnHushProjectile
{
    private const string Base = "/Game/Characters/Paprika/S0/Ability_Q/Projectile_Paprika_Q_RedirectFlash";
    public const string Normal = Base + ".Projectile_Paprika_Q_RedirectFlash_C";
    public const string Prepared = Base + "_Underhand.Projectile_Paprika_Q_RedirectFlash_Underhand_C";
    public const ExportCategory DependencyCategories = ExportCategory.Actors | ExportCategory.Metadata | ExportCategory.Rpcs | ExportCategory.Ownership | ExportCategory.Movement;

    /// <summary>
    /// Maps the full class path, the bare default-object name or the path-qualified default-object
    /// name to that class's canonical path, and anything else to null.
    /// </summary>
    public static string? Class(string name) => name switch
    {
        Normal or "Default__Projectile_Paprika_Q_RedirectFlash_C" or Base + ".Default__Projectile_Paprika_Q_RedirectFlash_C" => Normal,
        Prepared or "Default__Projectile_Paprika_Q_RedirectFlash_Underhand_C" or Base + "_Underhand.Default__Projectile_Paprika_Q_RedirectFlash_Underhand_C" => Prepared,
        _ => null,
    };

    /// <summary>
    /// Builds the default catalog and adds the prepared class. The parameters default to the two
    /// class constants.
    /// </summary>
    public static DescriptorCatalog Catalog(
        string normal = Normal,
        string prepared = Prepared)
    {
        var catalog = Replay.Valorant.Descriptors.ValorantDescriptors.CreateCatalog();
        RegisterPrepared(catalog, normal, prepared);
        return catalog;
    }

    internal static void RegisterPrepared(DescriptorCatalog catalog, string normal, string prepared)
    {
        // Single throws unless the catalog holds exactly one net cache for the normal class, so
        // registration depends on that class already being described.
        var owner = catalog.ClassNetCacheDescriptors.Single(d => d.Path == normal + "_ClassNetCache");
        // The decoder of this parameterless RPC is borrowed and reused for every function
        // registered below.
        var noParameters = owner.FunctionFields.Single(f => f.Name == "DetachProjectileForRedirect").Decoder;
        catalog.Add(new Replay.Valorant.Descriptors.Agents.AbilityActorDescriptor(prepared,
            new HashSet<string> { "Owner", "Instigator", "ReplicatedMovement", "Selected Point", "AttachParent", "AttachComponent", "RelativeScale3D" },
            Replay.Models.Unreal.ERotatorQuantization.ByteComponents));
        // Handles 0–5 and 9 are registered, and handles 6–8 get no descriptor.
        var functions = new (uint Handle, string Name)[] { (0, "MulticastStartCosmeticLerp"), (1, "DetachProjectileForRedirect"), (2, "HideRedirectGuides"), (3, "MulticastStartPostRedirectCosmeticTrail"), (4, "MulticastStopInitalFuseTimerFXC"), (5, "MulticastUnhideFromHolster"), (9, "MulticastStopProjectile") };
        // Each function export path is the prepared class path, a colon and the function name, for
        // example "…Underhand_C:MulticastStopProjectile". All entries share the Rpc category and
        // the borrowed decoder.
        catalog.Add(new ClassNetCacheDescriptor(prepared + "_ClassNetCache", functions.Select(f => new RpcDescriptor { Name = f.Name, FunctionExportPath = prepared + ":" + f.Name, Handle = f.Handle, Categories = ExportCategory.Rpc, Decoder = noParameters }).ToArray(), FieldStreamGrammar.ClassNetCache));
    }
}
