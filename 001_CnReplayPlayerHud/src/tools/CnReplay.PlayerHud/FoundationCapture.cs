/*
 * Reads one replay file whose SHA-256 and exact byte length are given on the command line, checks
 * both, parses it, and prints one JSON observation per line to standard output, with gunfire lines
 * on standard error. Main validates the input, indexes the data chunks that follow the header
 * chunk, and builds a descriptor catalog with two player and team state descriptors added. It then
 * sends reader events either straight to this sink or through an enricher that forwards them. Emit
 * sorts events into kinds and Write serializes and counts them. After Read returns, Main prints a
 * summary built from the counters that Emit filled.
 */
using System.Buffers.Binary;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Logging.Abstractions;
using Replay.Encoding.Archives;
using Replay.Models.Descriptors;
using Replay.Models.Diagnostics;
using Replay.Models.Events;
using Replay.Models.Net;
using Replay.Models.Replay;
using Replay.Models.Unreal;
using Replay.Valorant;
using Replay.Valorant.Descriptors;
using Replay.Valorant.Descriptors.Agents;
using Replay.Valorant.Events;
using Replay.Valorant.Events.Combat;
using Replay.Valorant.Events.Movement;
using Replay.Valorant.Events.Rounds;
using Replay.Valorant.GameState;
using Replay.Valorant.Movement;

/// <summary>
/// Holds the per-run counters and filtering state that Emit updates while parsing and Main reads
/// afterwards for the summary lines.
/// </summary>
internal sealed class FoundationCapture : IReplayEventSink
{
    /// <summary>
    /// Web defaults give camel-case property names, so DataChunk fields come out as chunkIndex,
    /// offset, bytes, startMs and endMs inside round-result rows.
    /// </summary>
    private static readonly JsonSerializerOptions
        Json = new(JsonSerializerDefaults.Web);

    /// <summary>
    /// Echoed unchanged as mapRevision in the summary line.
    /// </summary>
    internal const string Revision =
        "157f376b26bedc58e996b8bd9d3ea50adeac5aaa";
    /// <summary>
    /// Lowercase SHA-256 hex of the input file. Fields uses it as a prefix when hashing Subject
    /// values, so one subject hashes differently in different files.
    /// </summary>
    private readonly string sample;
    private readonly bool preview;
    /// <summary>
    /// Main assigns this before reading starts. If it stays empty, every round-result row gets a
    /// null chunk.
    /// </summary>
    private List<DataChunk> dataChunks = [];
    /// <summary>
    /// rows counts standard-output observation lines (limit 2,000,000). gunfireRows counts
    /// standard-error gunfire lines (limit 200,000).
    /// </summary>
    private long rows, gunfireRows;
    /// <summary>
    /// kinds counts written rows per kind. failures counts undecoded gameplay export groups by
    /// path.
    /// </summary>
    private readonly Dictionary<string, long> kinds = [], failures = [];
    /// <summary>
    /// Only the sizes of these sets reach the summary, as characterActors and movementActors.
    /// </summary>
    private readonly HashSet<uint> characters = [], movementCharacters = [];
    /// <summary>
    /// Time and error flag of the last movement row written for each character, used to thin
    /// movement output.
    /// </summary>
    private readonly Dictionary<uint, (int TimeMs, bool Error)> lastMovement = [];
    /// <summary>
    /// Preview mode only: the last raw JSON written per kind and actor, so unchanged state is not
    /// repeated.
    /// </summary>
    private readonly Dictionary<(string Kind, uint Actor), string> lastPreviewState = [];
    /// <summary>
    /// Largest event time seen in milliseconds, including events that produced no row. It is
    /// reported as maximumTick.
    /// </summary>
    private int lastMs;
    private long movementErrors;
    private long movementReceived;

    public FoundationCapture(string sample, bool preview)
    {
        this.sample = sample;
        this.preview = preview;
    }

    /// <summary>
    /// Walks the chunk directory from start. Each chunk is a 4-byte little-endian type, a 4-byte
    /// signed payload size, then the payload. For example, a chunk at offset 1000 with size 24 is
    /// recorded with Bytes 32, and the walk moves on to offset 1032.
    /// </summary>
    private static List<DataChunk> IndexDataChunks(byte[] contents, int start, int firstIndex)
    {
        List<DataChunk> result = [];
        int offset = start, chunk = firstIndex;
        while (offset < contents.Length)
        {
            // Chunk indices above 131072, or a trailing fragment too short for an 8-byte header,
            // end the walk with an error rather than being skipped.
            if (chunk > 131072 || contents.Length - offset < 8)
                throw new InvalidDataException("Invalid chunk directory.");
            Span<byte> h = contents.AsSpan(offset);
            uint type = BinaryPrimitives.ReadUInt32LittleEndian(h);
            int size = BinaryPrimitives.ReadInt32LittleEndian(h[4..]);
            // The payload must fit within the bytes left after the header, so later reads of the
            // header fields stay inside the buffer.
            if (size < 0 || size > contents.Length - offset - 8)
                throw new InvalidDataException("Invalid chunk length.");
            // Only type 1 chunks with at least 16 payload bytes become entries. Payload bytes 0–3
            // and 4–7 are stored as StartMs and EndMs.
            if (type == 1 && size >= 16)
                result.Add(new(chunk, offset, size + 8,
                    BinaryPrimitives.ReadUInt32LittleEndian(h[8..]),
                    BinaryPrimitives.ReadUInt32LittleEndian(h[12..])));
            // checked makes an offset overflow throw instead of wrapping to a negative position.
            offset = checked(offset + 8 + size);
            chunk++;
        }
        return result;
    }

    /// <summary>
    /// With preview on and an actor given, the data is first serialized to an element and its raw
    /// text is compared with the last row for the same kind and actor. An identical row is dropped
    /// before it counts toward rows or kinds. The element is then written, so the compared text is
    /// exactly what is printed.
    /// </summary>
    private void Write(string kind, ReplayEvent ev, object data,
        uint? stateActor = null)
    {
        if (preview && stateActor is { } actor)
        {
            JsonElement element = JsonSerializer.SerializeToElement(data, Json);
            string raw = element.GetRawText();
            if (lastPreviewState.TryGetValue((kind, actor), out string? old) &&
                old == raw)
                return;
            lastPreviewState[(kind, actor)] = raw;
            data = element;
        }
        // Reaching the limit throws. Main catches this and exits with 1 without printing a
        // summary.
        if (++rows > 2000000) throw new InvalidDataException("Observation limit reached.");
        kinds[kind] = kinds.GetValueOrDefault(kind) + 1;
        Console.WriteLine(JsonSerializer.Serialize(new {
            t = kind, tick = Ms(ev), pid = ev.PacketId, data}, Json));
    }

    /// <summary>
    /// Converts seconds to whole milliseconds, rounding halves away from zero. checked makes times
    /// past the int range (about 24.8 days) throw instead of wrapping.
    /// </summary>
    private static int Ms(ReplayEvent ev) =>
        checked((int)Math.Round(ev.TimeSeconds * 1000,
            MidpointRounding.AwayFromZero));

    /// <summary>
    /// A null vector stays null, and any other vector becomes an [X, Y, Z] array.
    /// </summary>
    private static double[]? Point(FVector? p)
        => p is { } v ? [v.X, v.Y, v.Z] : null;

    /// <summary>
    /// Turns decoded values into JSON-friendly shapes, recursing into arrays and nested
    /// descriptors. References become {g, p}, vectors become arrays, and nested descriptors become
    /// dictionaries of all their decoded properties. Any other value, including null, passes
    /// through unchanged.
    /// </summary>
    private object Value(object? value) => value switch
    {
        NetObjectReference r => new { g = r.NetGuid, p = r.Path },
        FVector v => Point(v)!,
        ExportGroupDescriptor d => Fields(d,
            [.. d.DecodedProperties]),
        Array a => a.Cast<object>().Select(Value).ToArray(),
        _ => value!
    };

    /// <summary>
    /// Reads, by reflection, each decoded property whose name appears in allowed (ordinal match),
    /// in DecodedProperties order. A name with no matching property on the runtime type yields
    /// null. A string Subject is replaced by the lowercase hex SHA-256 of "sample:subject". When
    /// nothing matches, the result is empty, and callers check Count for that.
    /// </summary>
    private Dictionary<string, object?> Fields(ExportGroupDescriptor p,
        params string[] allowed)
    {
        Dictionary<string, object?> f = [];
        foreach (string name in p.DecodedProperties.Where(n =>
            allowed.Contains(n, StringComparer.Ordinal)))
        {
            object? raw = p.GetType().GetProperty(name)?.GetValue(p);
            f[name] = name == "Subject" && raw is string subject
                ? Convert.ToHexStringLower(SHA256.HashData(
                    Encoding.UTF8.GetBytes(sample + ":" + subject)))
                : Value(raw);
        }
        return f;
    }

    /// <summary>
    /// Only the first matching case runs, so the ExportGroupReceived cases are told apart by
    /// payload type and guards. The undecoded-group count after the switch runs for every event,
    /// whether or not a case wrote a row.
    /// </summary>
    public void Emit(ReplayEvent ev)
    {
        lastMs = Math.Max(lastMs, Ms(ev));
        switch (ev)
        {
            // Preview mode writes only spawns whose archetype is the default team state. Otherwise
            // every spawn is written.
            case ActorSpawned s
                when !preview || s.ArchetypePath == "Default__BaseTeamState":
                Write("spawn", ev, new {
                    channel = s.ActorNetGuid, archetypeChannel = s.ChannelIndex,
                    @class = s.ReplicationClassPath,
                    archetype = s.ArchetypePath,
                    location = Point(s.Location), rotation = s.Rotation});
                break;
            case ActorClosed c: if (!preview) Write("close", ev, new {
                channel = c.ActorNetGuid, archetypeChannel = c.ChannelIndex}); break;
            // Movement rows are thinned per character. A row is skipped when its error flag
            // matches the last written row and less than 50 ms has passed. For example, with a
            // write at 1000 ms, a move at 1030 ms is skipped and one at 1050 ms is written, while
            // a change in error flag is written at once.
            case RemoteCharacterMovementReceived m when !preview:
                // Counts every movement event, including skipped ones, for representativeMoveRows.
                movementReceived++;
                movementCharacters.Add(m.ShooterCharacterNetGuidValue);
                int t = Ms(m);
                // A position below -49000 on both X and Z is treated as an error, just like the
                // explicit sentinel.
                bool error = m.Move.ErrorSentinel || (m.Move.Position.X < -49000 &&
                    m.Move.Position.Z < -49000);
                if (lastMovement.TryGetValue(m.ShooterCharacterNetGuidValue, out var last) &&
                    last.Error == error && t - last.TimeMs < 50) break;
                // Updated only when a row is written, so the 50 ms gap is measured from the last
                // written row, not the last event.
                lastMovement[m.ShooterCharacterNetGuidValue] = (t, error);
                // The element order matches moveColumns in the summary line.
                Write("move", ev, new object[] {
                    m.ShooterCharacterNetGuidValue, m.Move.Timestamp,
                    Point(m.Move.Position)!,
                    m.Move.RawYaw, m.Move.RawPitch, m.MoveIndex, m.UpdateIndex,
                    m.Move.ErrorSentinel});
                break;
            case ValorantRoundPhaseChanged r when !preview: Write("round-phase", ev, new {
                actor = r.ActorNetGuid, phase = r.Phase.ToString()}); break;
            // Gunfire goes to standard error with its own limit and is not counted in rows or
            // kinds.
            case ValorantShotReceived c when !preview:
                if (++gunfireRows > 200000)
                    throw new InvalidDataException("Gunfire observation limit reached.");
                Console.Error.WriteLine(JsonSerializer.Serialize(new {
                    t = "gunfire", tick = Ms(ev), behavior = new {
                        firingPlayerState = Value(c.Shot.FiringPlayerState),
                        equippable = c.Shot.Equippable}}, Json));
                break;
            // Preview mode keeps fewer fields. Passing guid as the state actor enables duplicate
            // suppression, and the row is written only if some allowed field was decoded.
            case ExportGroupReceived {
                    ActorNetGuid: var guid, Payload: GenericAgentDescriptor p
                } e:
                characters.Add(guid);
                Dictionary<string, object?> character = preview
                    ? Fields(p, ["PlayerState", "IsPlayerCharacter"])
                    : Fields(p, ["PlayerState", "Owner", "Instigator",
                    "Controller", "IsPlayerCharacter", "CrouchHeld"]);
                if (character.Count > 0)
                    Write("character", ev, new {
                        guid, path = e.ExportGroupPath, fields = character,
                        decoded = e.WasDecoded, bits = e.PayloadBits,
                        parsed = e.ParsedBits}, guid);
                break;
            case ExportGroupReceived { ActorNetGuid: var guid,
                Payload: FoundationPlayerState state } e:
                Dictionary<string, object?> player = preview
                    ? Fields(state, ["SpawnedCharacter", "AssignedTeamState"])
                    : Fields(state, ["PlayerId", "PlayerState", "Subject",
                        "SpawnedCharacter", "PossessedCharacter",
                        "PlayerInfo", "AssignedTeamState"]);
                // Outside preview, a player-state row is written even when no allowed field was
                // decoded.
                if (preview && player.Count == 0) break;
                Write("player-state", ev, new {
                    guid, fields = player, decoded = e.WasDecoded,
                    bits = e.PayloadBits, parsed = e.ParsedBits}, guid); break;
            case ExportGroupReceived { ActorNetGuid: var guid,
                Payload: FoundationTeamState state } e:
                Dictionary<string, object?> team = preview
                    ? Fields(state, ["TeamRole", "Wins"])
                    : Fields(state, ["InitialRole", "TeamRole", "Wins"]);
                if (preview && team.Count == 0) break;
                Write("team-state", ev, new {
                    guid, fields = team, decoded = e.WasDecoded,
                    bits = e.PayloadBits, parsed = e.ParsedBits}, guid); break;
            // A round-result row needs a fully decoded payload (payload bits equal parsed bits)
            // that contains RoundResults. The chunk is set only when exactly one data chunk's time
            // window contains the event time; no match, or two or more, gives null. Take(2) stops
            // the scan after a second match.
            case ExportGroupReceived { ActorNetGuid: var guid,
                Payload: BombGameStateDescriptor state } e:
                if (e.WasDecoded && e.PayloadBits == e.ParsedBits &&
                    state.DecodedProperties.Contains("RoundResults") &&
                    state.RoundResults is AresRoundResultsUpdate rr)
                {
                    DataChunk? matchingChunk =
                        dataChunks.Where(c => c.StartMs <= Ms(ev) && Ms(ev) <= c.EndMs)
                        .Take(2).ToArray() is [var match] ? match : null;
                    Write("round-result", ev, new {
                        guid, channel = e.ChannelIndex,
                        chunk = matchingChunk,
                        count = rr.DeclaredCount,
                        decoded = rr.Updates.Select(row => new {
                            round = row.RoundNumber, winner = row.WinningTeam,
                            role = row.WinningTeamRole,
                            result = row.RoundResult})});
                }
                // Unlike player and team state, game-state is skipped in both modes when no
                // allowed field was decoded.
                Dictionary<string, object?> game = preview
                    ? Fields(state, ["MatchState", "CompletionState",
                    "WinningTeam"])
                : Fields(state, ["RoundNumber", "Phase", "BombState",
                    "MatchState", "CompletionState", "WinningTeam",
                    "ReplicatedWorldTimeSecondsDouble", "DisplayRemainingTime",
                    "StateRemainingTime", "GamePhaseElapsedTime",
                    "AuthGameplayStartTimestamp", "AuthGameplayEndTimestamp",
                    "RoundParticipantsInfos"]);
                if (game.Count > 0) Write("game-state", ev, new {
                    guid, fields = game, decoded = e.WasDecoded,
                    bits = e.PayloadBits, parsed = e.ParsedBits}, guid); break;
            // Spike state carries every decoded property and is written without duplicate
            // suppression.
            case ExportGroupReceived { ActorNetGuid: var guid,
                Payload: TimedBombDescriptor state } e when !preview:
                Write("spike-state", ev, new {
                    guid, fields = Fields(state, [.. state.DecodedProperties]),
                    decoded = e.WasDecoded, bits = e.PayloadBits,
                    parsed = e.ParsedBits}); break;
            case RpcReceived rpc:
                // Movement parse errors are summed in both modes for the summary.
                if (rpc is { Payload: RemoteCharacterUpdateBatch b })
                    movementErrors += b.MovementParseErrorCount;
                // Outside preview, RPCs named with a Bomb prefix on the bomb events component
                // become spike-rpc rows. Any other RPC named in the list below becomes a round-rpc
                // row in either mode.
                if (!preview && rpc.FunctionName.StartsWith("Bomb", StringComparison.Ordinal) &&
                    rpc.FunctionExportPath.StartsWith(
                    "/Game/GameModes/Components/Comp_BombEvents.Comp_BombEvents_C:",
                    StringComparison.Ordinal))
                    Write("spike-rpc", ev, new { guid = rpc.ActorNetGuid,
                        fn = rpc.FunctionName,
                        fields = rpc.Payload is ExportGroupDescriptor g
                            ? Fields(g, [.. g.DecodedProperties]) : null,
                        decoded = rpc.WasDecoded, bits = rpc.PayloadBits,
                        parsed = rpc.ParsedBits});
                else if (rpc.FunctionName is "ClientResetRound" or
                    "ClientBuyPhaseEnd" or "MulticastEndRound" or
                    "MulticastSetPhase" or "ClientRoundStart")
                    Write("round-rpc", ev, new { guid = rpc.ActorNetGuid,
                        fn = rpc.FunctionName,
                        fields = rpc.Payload is ExportGroupDescriptor g
                            ? Fields(g, [.. g.DecodedProperties]) : null,
                        decoded = rpc.WasDecoded, bits = rpc.PayloadBits,
                        parsed = rpc.ParsedBits});
                break;
        }
        // Counts undecoded export groups in the state, behavior or geometry categories by path,
        // using "unknown" when the path is null.
        if (ev is ExportGroupReceived { WasDecoded: false,
            Categories: var categories } exported && (categories & (ExportCategory.State
            | ExportCategory.Behavior | ExportCategory.Geometry)) != 0)
            failures[exported.ExportGroupPath ?? "unknown"] =
                failures.GetValueOrDefault(exported.ExportGroupPath ?? "unknown") + 1;
    }

    /// <summary>
    /// Arguments are the file path, its lowercase 64-character SHA-256 hex, its exact byte length
    /// (1 to 268,435,456, i.e. 256 MiB), and an optional fourth "preview". Returns 0 on success and
    /// 1 after printing any exception.
    /// </summary>
    private static int Main(string[] args)
    {
        try
        {
            // Four arguments are accepted only when the fourth is "preview". Short argument lists
            // fail the first test, so args[1] and args[2] are never read out of range.
            bool preview = args.Length == 4 && args[3] == "preview";
            if ((args.Length != 3 && !preview) ||
                args[1].Length != 64 ||
                args[1].Any(c => !char.IsAsciiHexDigitLower(c)) ||
                !long.TryParse(args[2], out long exactLength) ||
                exactLength <= 0 || exactLength > 256L << 20)
                throw new ArgumentException("Expected selected file, SHA256 and byte count.");
            using FileStream file = new(args[0], FileMode.Open,
                FileAccess.Read, FileShare.Read);
            // The length is checked on the opened handle before reading, and the hash is checked
            // on the bytes actually read.
            if (file.Length != exactLength)
                throw new InvalidDataException("Selected source length changed.");
            // An uninitialized buffer is enough because ReadExactly either fills every byte or
            // throws.
            byte[] buffer = GC.AllocateUninitializedArray<byte>(
                checked((int)exactLength));
            file.ReadExactly(buffer);
            if (Convert.ToHexStringLower(SHA256.HashData(buffer)) != args[1])
                throw new InvalidDataException("Selected source changed.");
            using FBinaryArchive archive = new(buffer.AsMemory());
            ChinaReplayVersions.Register();
            ValorantReplayMetadata metadata = new ValorantReplayReader()
                .ReadMetadata(archive);
            if (!ChinaReplayVersions.Supported(metadata.ReplayVersion.Branch) ||
                metadata.FullParseSupportStatus != ValorantReplaySupportStatus.Supported)
                throw new InvalidDataException("Different branch or unsupported container.");
            FoundationCapture sink = new(args[1], preview);
            // The chunk walk starts right after the header chunk's data, and chunk numbering
            // continues from the header index plus one.
            ReplayChunkInfo header = metadata.ReplayInfo.Chunks[
                metadata.ReplayInfo.HeaderChunkIndex];
            sink.dataChunks = IndexDataChunks(buffer,
                checked((int)header.DataOffset + header.SizeInBytes),
                metadata.ReplayInfo.HeaderChunkIndex + 1);
            // In preview mode there is no enricher and the reader calls Emit directly. Otherwise
            // the enricher wraps the sink and must be completed after Read.
            ValorantEventEnricher? enricher =
                preview ? null : new(sink);
            var baseCatalog = ValorantDescriptors.CreateCatalog();
            // Keeps the base alias provider wrapped in CnGameModePaths and copies the subobject
            // paths and definitions. The export group whose baseline path matches
            // BombPlayerStateDescriptor is left out, and the two state descriptors are added.
            DescriptorCatalog catalog = new()
            {
                PathAliasProvider =
                    new CnGameModePaths(baseCatalog.PathAliasProvider)
            };
            foreach (var alias in baseCatalog.SubobjectClassPaths)
                catalog.AddSubobjectClassPath(alias.Key, alias.Value);
            string playerPath = new BombPlayerStateDescriptor().Path;
            foreach (var definition in baseCatalog.ExportGroupDefinitions.Where(
                d => d.Baseline.Path != playerPath))
                catalog.Add(definition);
            foreach (var definition in baseCatalog.ClassNetCacheDefinitions)
                catalog.Add(definition);
            catalog.Add(new FoundationPlayerState());
            catalog.Add(new FoundationTeamState());
            IReplayEventSink observer = enricher ?? (IReplayEventSink)sink;
            // Preview mode narrows decoding to the categories and the field and RPC names that
            // Emit writes in preview.
            ParseProfile profile = new()
            {
                EnabledCategories = preview
                    ? ExportCategory.Behavior | ExportCategory.Geometry
                    : ExportCategory.Behavior | ExportCategory.Geometry |
                        ExportCategory.Trajectory | ExportCategory.State |
                        ExportCategory.Economy,
                IncludedFields = preview
                    ? ["PlayerState", "IsPlayerCharacter", "SpawnedCharacter",
                        "AssignedTeamState", "TeamRole", "Wins", "MatchState",
                        "CompletionState", "WinningTeam", "RoundResults", "ClientResetRound",
                        "ClientBuyPhaseEnd", "MulticastEndRound",
                        "MulticastSetPhase", "ClientRoundStart",
                        "NewRoundNumber", "NewPhase"]
                : null
            };
            ValorantReplayReader reader = new(
                null, observer, profile, catalog);
            // Rewinds the archive, which the metadata read used first, before the full read.
            archive.Seek(0);
            ValorantReplayReadResult result = reader.Read(archive);
            enricher?.Complete();
            // Summary line printed after all observations. settledOutputMilliseconds matches the
            // 50 ms movement thinning window.
            Console.WriteLine(JsonSerializer.Serialize(new {
                status = "complete",
                revision = preview ? "vector-cn-preview-v1"
                    : "vector-cn-foundation-v1",
                mapRevision = Revision, branch = metadata.ReplayVersion.Branch,
                sha256 = args[1],
                result = result.Status.ToString(), rows = sink.rows, maximumTick = sink.lastMs,
                packets = result.PacketStats.PacketCount, decodedKinds = sink.kinds,
                movementActors = sink.movementCharacters.Count,
                characterActors = sink.characters.Count,
                movementParseErrors = sink.movementErrors,
                unresolvedGameplayGroups = sink.failures,
                representativeMoveRows = sink.movementReceived,
                settledOutputMilliseconds = 50,
                profileCompleted = true,
                totalDiagnostics = result.TotalDiagnosticCount,
                suppressedDiagnostics = result.SuppressedDiagnosticCount,
                diagnosticsByCode = result.Diagnostics
                    .GroupBy(d => d.Code.ToString()).ToDictionary(
                        g => g.Key, g => g.Count()),
                moveColumns = new[] { "characterNetGuid", "rawTimestamp", "world",
                    "packedYawU16", "packedPitchU16", "moveIndex",
                    "updateIndex", "errorSentinel" },
                unitConversion = "upstream-fixed-vector-1/65536",
                timeBasis = "delivery-frame-proxy",
                locationsOnly = false}, Json));
            // Closing summary for the gunfire stream on standard error.
            Console.Error.WriteLine(JsonSerializer.Serialize(new {
                status = "complete", revision = "vector-cn-gunfire-v1",
                sha256 = args[1], rows = sink.gunfireRows,
                maximumTick = sink.lastMs, timeBasis = "delivery-frame-proxy"},
                Json));
            return 0;
        }
        catch (Exception ex)
        {
            // Only the exception type and message are printed, with no stack trace.
            Console.Error.WriteLine(ex.GetType().Name + ": " + ex.Message);
            return 1;
        }
    }

    /// <summary>
    /// Offset is where the chunk header starts, Bytes includes the 8-byte header, and StartMs and
    /// EndMs bound the window used to match round results.
    /// </summary>
    private sealed record DataChunk(int ChunkIndex, int Offset, int Bytes,
        uint StartMs, uint EndMs);
}
