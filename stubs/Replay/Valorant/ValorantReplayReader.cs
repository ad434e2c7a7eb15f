// Stand-in for the maker's Valorant replay reader, written from its callers: it reads the stand-in's own replay
// stream, which stubs/README.md describes, and decodes it through the descriptor catalog.
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Replay.Encoding.Archives;
using Replay.Models.Descriptors;
using Replay.Models.Descriptors.Tuples;
using Replay.Models.Diagnostics;
using Replay.Models.Enums;
using Replay.Models.Events;
using Replay.Models.Net;
using Replay.Models.Packets;
using Replay.Models.Replay;
using Replay.Models.Results;
using Replay.Models.Telemetry;
using Replay.Models.Unreal;
using Replay.Models.Version;
using Replay.Unreal.Parsing;
using Replay.Valorant.Descriptors;
using Replay.Valorant.Schema;

namespace Replay.Valorant;

public enum ValorantReplaySupportStatus
{
    Supported,
    UnsupportedBranch,
}

public sealed record ValorantReplayMetadata(ReplayVersion ReplayVersion, ValorantReplaySupportStatus FullParseSupportStatus, ReplayInfo ReplayInfo);

public sealed record ValorantReplayReadResult(
    ValorantReplayMetadata Metadata,
    ReplayReadStatus Status,
    IReadOnlyList<ReplayDiagnostic> Diagnostics,
    int TotalDiagnosticCount,
    int SuppressedDiagnosticCount,
    PacketStats PacketStats,
    IReadOnlyList<ReplayExportGroupSummary> ExportGroups);

/// <summary>The engine branches the reader fully parses; the CN release it knows without registration.</summary>
public static class ValorantReplayVersions
{
    private static readonly HashSet<string> Branches = new(StringComparer.Ordinal) { "++Ares-Core+release-china-13.09" };

    public static void Register(string branch)
    {
        lock (Branches) Branches.Add(branch);
    }

    public static bool IsSupported(string branch)
    {
        lock (Branches) return Branches.Contains(branch);
    }
}

public sealed class ValorantReplayReader(
    ILoggerFactory? loggerFactory = null,
    IReplayEventSink? events = null,
    ParseProfile? supportProfile = null,
    DescriptorCatalog? descriptorCatalog = null)
{
    public const uint FileMagic = 0x1CA2E27F;
    public const uint HeaderMagic = 0x2CF5A13D;

    private readonly ILogger _logger = (loggerFactory ?? NullLoggerFactory.Instance).CreateLogger<ValorantReplayReader>();
    private readonly ParseProfile _profile = supportProfile ?? ParseProfile.Default;
    private readonly DescriptorCatalog _catalog = descriptorCatalog ?? ValorantDescriptors.CreateCatalog();

    /// <summary>The file header, the chunk directory and the header chunk's version.</summary>
    public ValorantReplayMetadata ReadMetadata(FBinaryArchive archive)
    {
        archive.Seek(0);
        if (archive.Length < 4 || archive.ReadUInt32() != FileMagic) throw new InvalidDataException("Not a local-file replay.");
        archive.Seek(archive.Position + 16); // file version, length in ms, network version, changelist
        archive.ReadFString(); // friendly name
        archive.ReadUInt32(); // is live
        var chunks = new List<ReplayChunkInfo>();
        while (archive.Position < archive.Length)
        {
            var type = archive.ReadUInt32();
            var size = archive.ReadInt32();
            if (size < 0 || size > archive.Length - archive.Position) throw new InvalidDataException("Invalid replay chunk length.");
            chunks.Add(new(type, archive.Position, size));
            archive.Seek(archive.Position + size);
        }

        var header = chunks.FindIndex(chunk => chunk.Type == 0);
        if (header < 0) throw new InvalidDataException("The replay has no header chunk.");
        archive.Seek(chunks[header].DataOffset);
        if (archive.ReadUInt32() != HeaderMagic) throw new InvalidDataException("Invalid replay header chunk.");
        archive.ReadUInt32();
        var version = new ReplayVersion(archive.ReadFString());
        var status = ValorantReplayVersions.IsSupported(version.Branch) ? ValorantReplaySupportStatus.Supported : ValorantReplaySupportStatus.UnsupportedBranch;
        return new(version, status, new ReplayInfo(chunks, header));
    }

    public ValorantReplayReadResult Read(Stream stream)
    {
        using var archive = new FBinaryArchive(stream);
        return Read(archive);
    }

    /// <summary>Reads every replay-data chunk in file order and emits its events; the sink's exceptions pass through.</summary>
    public ValorantReplayReadResult Read(FBinaryArchive archive)
    {
        var metadata = ReadMetadata(archive);
        var state = new ReadState();
        foreach (var chunk in metadata.ReplayInfo.Chunks.Where(chunk => chunk.Type == 1))
        {
            archive.Seek(chunk.DataOffset);
            archive.ReadBytes(16);
            var end = chunk.DataOffset + chunk.SizeInBytes;
            while (archive.Position < end)
            {
                var time = archive.ReadSingle();
                var records = archive.ReadUInt32();
                for (var i = 0; i < records; i++) ReadRecord(archive, time, state);
            }
        }

        return new(metadata, state.Log.TotalCount > 0 ? ReplayReadStatus.CompletedWithWarnings : ReplayReadStatus.Completed,
            state.Log.Diagnostics, state.Log.TotalCount, state.Log.SuppressedCount, new PacketStats(state.Packets),
            state.Groups.Values.Select(group => new ReplayExportGroupSummary(group.Path, group.Fields)).ToArray());
    }

    private void ReadRecord(FBinaryArchive archive, float time, ReadState state)
    {
        var packet = ++state.Packets;
        switch ((StreamRecord)archive.ReadByte())
        {
            case StreamRecord.ExportGroup:
                var path = archive.ReadFString();
                var fields = new NetFieldExport[archive.ReadUInt32()];
                for (var i = 0; i < fields.Length; i++) fields[i] = new(archive.ReadUInt32(), archive.ReadFString(), archive.ReadUInt32());
                state.Groups[path] = new(state.Groups.TryGetValue(path, out var old) ? old.Index : (uint)state.Groups.Count, path, fields);
                break;
            case StreamRecord.NetGuid:
                var exported = new NetGuidExported(time, packet, archive.ReadUInt32(), archive.ReadFString(), archive.ReadUInt32());
                state.NetGuids[exported.NetGuid] = (exported.Path, exported.OuterNetGuid);
                state.GuidsByPath[exported.Path] = exported.NetGuid;
                Emit(exported);
                break;
            case StreamRecord.Spawn:
                var (channel, actor) = (archive.ReadUInt32(), archive.ReadUInt32());
                var (replicationClass, archetype, actorPath) = (archive.ReadFString(), archive.ReadFString(), archive.ReadFString());
                FVector? location = archive.ReadByte() != 0 ? new FVector(archive.ReadDouble(), archive.ReadDouble(), archive.ReadDouble()) : null;
                FRotator? rotation = archive.ReadByte() != 0 ? new FRotator(archive.ReadSingle(), archive.ReadSingle(), archive.ReadSingle()) : null;
                state.Channels[channel] = actor;
                Emit(new ActorSpawned(time, packet, actor, channel, NullIfEmpty(actorPath), NullIfEmpty(archetype), NullIfEmpty(replicationClass), location, rotation));
                break;
            case StreamRecord.Properties:
                ReadProperties(archive, time, packet, state);
                break;
            case StreamRecord.Rpc:
                ReadRpc(archive, time, packet, state);
                break;
            case StreamRecord.Close:
                var closed = archive.ReadUInt32();
                var reason = (ChannelCloseReason)archive.ReadByte();
                if (!state.Channels.Remove(closed, out var closedActor)) Diagnose(state, ReplayDiagnosticCode.PartialSequenceError, $"Close of unopened channel {closed}.", packet, closed, time);
                Emit(new ActorClosed(time, packet, closedActor, closed, reason));
                break;
            case var other:
                throw new InvalidDataException($"Unknown replay stream record {(byte)other}.");
        }
    }

    private void ReadProperties(FBinaryArchive archive, float time, int packet, ReadState state)
    {
        var (channel, objectGuid, named) = (archive.ReadUInt32(), archive.ReadUInt32(), archive.ReadFString());
        var deleted = archive.ReadByte() != 0;
        var (bits, data) = Payload(archive);
        var actor = Actor(state, channel, objectGuid, packet, time);
        var classPath = _catalog.ResolvePath(named);
        var descriptor = _catalog.FindExportGroup(classPath) ?? ValorantDescriptors.Fallback(classPath);
        var group = state.Groups.GetValueOrDefault(classPath) ?? (descriptor is null ? null : state.Groups.GetValueOrDefault(descriptor.Path));
        var groupPath = descriptor?.Path ?? group?.Path;
        var decoded = new Decoded(null, 0, [], 0, false);
        if (!deleted && descriptor is not null && groupPath is not null && _profile.Includes(groupPath) && _profile.Enables(descriptor.Categories))
        {
            decoded = Decode(state, data, bits, false, descriptor, group, field => _profile.Enables(field.Categories) && Included(field), _profile.CaptureDiagnosticFields, packet, channel, time, groupPath);
        }

        var outer = state.NetGuids.TryGetValue(objectGuid, out var objectExport) ? objectExport.Outer : 0;
        Emit(new ExportGroupReceived(time, packet, actor, objectGuid, channel, objectGuid == actor, deleted, group?.Index ?? 0, groupPath,
            descriptor?.Kind ?? ExportGroupKind.Unknown, descriptor?.Categories ?? ExportCategory.None, state.GuidsByPath.GetValueOrDefault(classPath), outer,
            objectExport.Path, classPath, state.NetGuids.TryGetValue(outer, out var outerExport) ? outerExport.Path : null,
            bits, decoded.ParsedBits, decoded.WasDecoded, decoded.Payload, decoded.Count, decoded.Fields));
    }

    private void ReadRpc(FBinaryArchive archive, float time, int packet, ReadState state)
    {
        var (channel, objectGuid, named, handle) = (archive.ReadUInt32(), archive.ReadUInt32(), archive.ReadFString(), archive.ReadUInt32());
        var (bits, data) = Payload(archive);
        var actor = Actor(state, channel, objectGuid, packet, time);
        var classPath = _catalog.ResolvePath(named);
        var cache = _catalog.FindClassNetCache(classPath + "_ClassNetCache");
        var function = state.Groups.GetValueOrDefault(classPath + "_ClassNetCache")?.Fields.FirstOrDefault(f => f.Handle == handle)?.Name
            ?? cache?.FunctionFields.FirstOrDefault(f => f.Handle == handle)?.Name;
        if (function is null) Diagnose(state, ReplayDiagnosticCode.RawPayloadFallback, $"No class-net-cache names function {handle} of {classPath}.", packet, channel, time, classPath);
        var rpc = cache?.FunctionFields.FirstOrDefault(f => f.Handle == handle) ?? cache?.FunctionFields.FirstOrDefault(f => f.Handle is null && f.Name == function);
        var owner = cache is null ? classPath : cache.Path[..^"_ClassNetCache".Length];
        var exportPath = owner + ":" + function;
        var decoded = new Decoded(null, 0, [], 0, false);
        if (rpc is not null && function is not null && _profile.Enables(rpc.Categories) && _profile.IncludesField(function)
            && (_profile.Includes(cache!.Path) || _profile.Includes(exportPath)))
        {
            var group = state.Groups.GetValueOrDefault(classPath + ":" + function) ?? state.Groups.GetValueOrDefault(exportPath);
            if (rpc.Decoder is IRpcDecoder decoder)
            {
                decoded = Guard(state, packet, channel, time, exportPath, reader =>
                {
                    var context = Context(state);
                    var result = decoder.Decode(ref context, reader);
                    return new(result.Payload, result.DecodedFieldCount, result.Fields, reader.BitPosition, true);
                }, data, bits);
            }
            else if (rpc.ParameterDescriptor is { } parameters)
            {
                decoded = Decode(state, data, bits, true, parameters, group, Included, false, packet, channel, time, exportPath);
            }
        }

        Emit(new RpcReceived(time, packet, actor, objectGuid, channel, classPath, function ?? "", exportPath, checked((int)handle),
            rpc?.Categories ?? ExportCategory.None, bits, decoded.ParsedBits, decoded.WasDecoded, decoded.Payload, decoded.Count, decoded.Fields));
    }

    private Decoded Decode(ReadState state, byte[] data, int bits, bool checksum, ExportGroupDescriptor descriptor, FileGroup? group,
        Func<FieldDescriptor, bool> decodes, bool capture, int packet, uint channel, float time, string path) =>
        Guard(state, packet, channel, time, path, reader =>
        {
            var payload = (ExportGroupDescriptor)descriptor.CreatePayloadInstance();
            var fields = new List<DecodedReplayField>();
            var context = Context(state);
            if (checksum && !reader.AtEnd) reader.ReadBit();
            var count = RepLayoutFields.Read(ref context, reader, payload, handle => Field(payload, group, handle), decodes, capture, fields);
            if (!reader.AtEnd) Diagnose(state, ReplayDiagnosticCode.RawPayloadFallback, $"{reader.BitsRemaining} bits left after the fields of {path}.", packet, channel, time, path);
            return new(payload, count, fields, reader.BitPosition, true);
        }, data, bits);

    private Decoded Guard(ReadState state, int packet, uint channel, float time, string path, Func<BitArchiveReader, Decoded> decode, byte[] data, int bits)
    {
        using var reader = new BitArchiveReader(data, bits);
        try
        {
            return decode(reader);
        }
        catch (Exception error) when (error is ArchiveReadException or InvalidDataException or OverflowException or InvalidCastException or FormatException)
        {
            Diagnose(state, ReplayDiagnosticCode.RawPayloadFallback, $"Malformed payload of {path}: {error.Message}", packet, channel, time, path);
            return new(null, 0, [], reader.BitPosition, false);
        }
    }

    /// <summary>A handle names the descriptor's field pinned to it, else the field named by the replay's export group.</summary>
    private static FieldDescriptor? Field(ExportGroupDescriptor descriptor, FileGroup? group, uint handle) =>
        descriptor.Fields.FirstOrDefault(f => f.Handle == handle)
        ?? (group?.Fields.FirstOrDefault(f => f.Handle == handle)?.Name is { } name ? descriptor.Fields.FirstOrDefault(f => f.Handle is null && f.ExportName == name) : null);

    private bool Included(FieldDescriptor field) => _profile.IncludesField(field.ExportName) || field.PropertyName is { } name && _profile.IncludesField(name);

    private static FieldDecodeContext Context(ReadState state) => new() { NetGuids = state.NetGuids };

    private uint Actor(ReadState state, uint channel, uint objectGuid, int packet, float time)
    {
        if (state.Channels.TryGetValue(channel, out var actor)) return actor;
        Diagnose(state, ReplayDiagnosticCode.PartialSequenceError, $"Bunch on unopened channel {channel}.", packet, channel, time);
        return objectGuid;
    }

    private static (int Bits, byte[] Data) Payload(FBinaryArchive archive)
    {
        var bits = archive.ReadUInt32();
        if (bits > 1 << 24) throw new InvalidDataException($"Payload of {bits} bits exceeds its bound.");
        return ((int)bits, archive.ReadBytes((int)((bits + 7) / 8)).ToArray());
    }

    private void Diagnose(ReadState state, ReplayDiagnosticCode code, string message, int packet, uint channel, float time, string? path = null)
    {
        _logger.LogDebug("{Code}: {Message}", code, message);
        state.Log.Add(new(code, message, packet, channel, time, path));
    }

    private void Emit(ReplayEvent ev) => events?.Emit(ev);

    private static string? NullIfEmpty(string value) => value.Length == 0 ? null : value;

    private sealed record FileGroup(uint Index, string Path, NetFieldExport[] Fields);

    private sealed record Decoded(object? Payload, int Count, IReadOnlyList<DecodedReplayField> Fields, long Parsed, bool WasDecoded)
    {
        public int ParsedBits => checked((int)Parsed);
    }

    private sealed class ReadState
    {
        public readonly Dictionary<string, FileGroup> Groups = new(StringComparer.Ordinal);
        public readonly Dictionary<uint, (string Path, uint Outer)> NetGuids = [];
        public readonly Dictionary<string, uint> GuidsByPath = new(StringComparer.Ordinal);
        public readonly Dictionary<uint, uint> Channels = [];
        public readonly ReplayDiagnosticLog Log = new();
        public int Packets;
    }
}
