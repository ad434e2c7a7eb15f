// Stand-in tooling: writes the stand-in's own replay files from a JSON description (stubs/README.md describes both);
// they are not real Valorant recordings.
using System.Text.Json;
using Replay.Models.Descriptors;
using Replay.Models.Enums;
using Replay.Valorant;
using Replay.Valorant.Descriptors;
using Replay.Valorant.Schema;

namespace ReplayWriter;

public static class ReplayFile
{
    public const string DefaultBranch = "++Ares-Core+release-china-13.09";
    public const uint FileVersion = 7;
    public const uint NetworkVersion = 19;
    public const uint Changelist = 0;

    private static readonly string[] EventKeys = ["guid", "spawn", "export", "rpc", "close"];

    /// <summary>
    /// The replay file that <paramref name="description"/> describes. Throws <see cref="InvalidDataException"/> (or the
    /// JSON accessors' exceptions) for a bad description.
    /// </summary>
    public static byte[] Write(JsonElement description)
    {
        var branch = Text(description, "branch", DefaultBranch);
        var friendlyName = Text(description, "friendlyName", "");
        var exports = Items(description, "exports");
        var frames = Items(description, "frames").Select(frame => (Time: Get(frame, "time").GetDouble(), Events: Items(frame, "events"))).ToList();
        for (var i = 0; i < frames.Count; i++)
        {
            if (!double.IsFinite(frames[i].Time) || frames[i].Time < 0) throw new InvalidDataException($"Frame {i}: time {frames[i].Time} is not a time.");
            if (i > 0 && frames[i].Time < frames[i - 1].Time) throw new InvalidDataException($"Frame {i}: frame times must not decrease.");
        }

        if (frames.Count == 0 && exports.Length > 0) frames.Add((0, []));
        var functions = new Dictionary<string, JsonElement[]>(StringComparer.Ordinal);
        foreach (var group in exports) functions[Text(group, "path")] = Items(group, "fields");
        var catalog = ValorantDescriptors.CreateCatalog();

        using var file = new MemoryStream();
        using var writer = new BinaryWriter(file);
        writer.Write(ValorantReplayReader.FileMagic);
        writer.Write(FileVersion);
        writer.Write(frames.Count == 0 ? 0u : Ms(frames[^1].Time));
        writer.Write(NetworkVersion);
        writer.Write(Changelist);
        FString(writer, friendlyName);
        writer.Write(0u);
        Chunk(writer, 0, header =>
        {
            header.Write(ValorantReplayReader.HeaderMagic);
            header.Write(NetworkVersion);
            FString(header, branch);
        });

        var first = true;
        foreach (var minute in frames.Select((frame, index) => (frame.Time, frame.Events, Index: index)).GroupBy(frame => Math.Floor(frame.Time * 1000 / 60000)))
        {
            using var stream = new MemoryStream();
            using var records = new BinaryWriter(stream);
            foreach (var frame in minute)
            {
                records.Write((float)frame.Time);
                records.Write((uint)((first ? exports.Length : 0) + frame.Events.Length));
                if (first)
                {
                    foreach (var group in exports) ExportGroup(records, group);
                    first = false;
                }

                for (var i = 0; i < frame.Events.Length; i++)
                {
                    try
                    {
                        Record(records, frame.Events[i], functions, catalog);
                    }
                    catch (Exception error) when (error is not OutOfMemoryException)
                    {
                        throw new InvalidDataException($"Frame {frame.Index}, event {i}: {error.Message}", error);
                    }
                }
            }

            records.Flush();
            Chunk(writer, 1, data =>
            {
                data.Write(Ms(minute.First().Time));
                data.Write(Ms(minute.Last().Time));
                data.Write((uint)stream.Length);
                data.Write((uint)stream.Length);
                data.Write(stream.ToArray());
            });
        }

        writer.Flush();
        return file.ToArray();
    }

    private static void ExportGroup(BinaryWriter writer, JsonElement group)
    {
        var fields = Items(group, "fields");
        writer.Write((byte)StreamRecord.ExportGroup);
        FString(writer, Text(group, "path"));
        writer.Write((uint)fields.Length);
        foreach (var field in fields)
        {
            writer.Write(UInt(field, "handle"));
            FString(writer, Text(field, "name"));
            writer.Write(UInt(field, "checksum", 0));
        }
    }

    private static void Record(BinaryWriter writer, JsonElement ev, Dictionary<string, JsonElement[]> groups, DescriptorCatalog catalog)
    {
        var kinds = EventKeys.Where(key => ev.ValueKind == JsonValueKind.Object && ev.TryGetProperty(key, out _)).ToArray();
        if (kinds.Length != 1) throw new InvalidDataException($"An event has exactly one of the keys {string.Join(", ", EventKeys)}.");
        switch (kinds[0])
        {
            case "guid":
                writer.Write((byte)StreamRecord.NetGuid);
                writer.Write(UInt(ev, "guid"));
                FString(writer, Text(ev, "path"));
                writer.Write(UInt(ev, "outer", 0));
                break;
            case "spawn":
                writer.Write((byte)StreamRecord.Spawn);
                writer.Write(UInt(ev, "spawn"));
                writer.Write(UInt(ev, "actor"));
                FString(writer, Text(ev, "class", ""));
                FString(writer, Text(ev, "archetype", ""));
                FString(writer, Text(ev, "path", ""));
                var location = Optional(ev, "location") is { } l ? Triple(l) : null;
                writer.Write((byte)(location is null ? 0 : 1));
                foreach (var value in location ?? []) writer.Write(value);
                var rotation = Optional(ev, "rotation") is { } r ? Triple(r) : null;
                writer.Write((byte)(rotation is null ? 0 : 1));
                foreach (var value in rotation ?? []) writer.Write((float)value);
                break;
            case "export":
                writer.Write((byte)StreamRecord.Properties);
                writer.Write(UInt(ev, "export"));
                writer.Write(UInt(ev, "object"));
                FString(writer, Text(ev, "class"));
                writer.Write((byte)(Optional(ev, "deleted")?.GetBoolean() == true ? 1 : 0));
                var properties = new BitWriter();
                Fields(properties, Optional(ev, "fields"));
                Payload(writer, properties);
                break;
            case "rpc":
                writer.Write((byte)StreamRecord.Rpc);
                writer.Write(UInt(ev, "rpc"));
                writer.Write(UInt(ev, "object"));
                var named = Text(ev, "class");
                FString(writer, named);
                writer.Write(Optional(ev, "handle") is { } handle ? handle.GetUInt32() : FunctionHandle(groups, catalog, named, Text(ev, "function")));
                var parameters = new BitWriter();
                parameters.WriteBit(false);
                Fields(parameters, Optional(ev, "fields"));
                Payload(writer, parameters);
                break;
            default:
                writer.Write((byte)StreamRecord.Close);
                writer.Write(UInt(ev, "close"));
                var reason = Text(ev, "reason", nameof(ChannelCloseReason.Destroyed));
                writer.Write(Enum.GetNames<ChannelCloseReason>().Contains(reason)
                    ? (byte)Enum.Parse<ChannelCloseReason>(reason)
                    : throw new InvalidDataException($"Unknown close reason \"{reason}\"."));
                break;
        }
    }

    /// <summary>The handle that the export group "&lt;class&gt;_ClassNetCache" gives the function; subobject names resolve as the reader resolves them.</summary>
    private static uint FunctionHandle(Dictionary<string, JsonElement[]> groups, DescriptorCatalog catalog, string named, string function)
    {
        var path = catalog.ResolvePath(named) + "_ClassNetCache";
        if (!groups.TryGetValue(path, out var fields)) throw new InvalidDataException($"No export group {path} names function {function}; give its \"handle\".");
        return fields.Where(field => Text(field, "name") == function).Select(field => (uint?)UInt(field, "handle")).FirstOrDefault()
            ?? throw new InvalidDataException($"Export group {path} has no function {function}.");
    }

    /// <summary>Handle-delimited fields: packed handle+1, packed bit count, the value's bits; then a packed 0.</summary>
    private static void Fields(BitWriter bits, JsonElement? fields)
    {
        foreach (var field in fields is { } list ? Items(list) : [])
        {
            var handle = UInt(field, "handle");
            var types = field.EnumerateObject().Where(property => property.Name != "handle").ToArray();
            if (types.Length != 1) throw new InvalidDataException($"Field {handle} needs exactly one type key besides \"handle\".");
            var value = new BitWriter();
            try
            {
                Value(value, types[0].Name, types[0].Value);
            }
            catch (Exception error) when (error is not OutOfMemoryException)
            {
                throw new InvalidDataException($"Field {handle} ({types[0].Name}): {error.Message}", error);
            }

            bits.WriteIntPacked(checked(handle + 1));
            bits.WriteIntPacked((uint)value.BitCount);
            bits.WriteBits(value.ToArray(), value.BitCount);
        }

        bits.WriteIntPacked(0);
    }

    private static void Value(BitWriter bits, string type, JsonElement value)
    {
        switch (type)
        {
            case "bool":
                bits.WriteBit(value.GetBoolean());
                break;
            case "byte":
                bits.WriteBits(value.GetByte(), 8);
                break;
            case "int":
                bits.WriteBits((uint)value.GetInt32(), 32);
                break;
            case "uint":
                bits.WriteBits(value.GetUInt32(), 32);
                break;
            case "packed" or "guid":
                bits.WriteIntPacked(value.GetUInt32());
                break;
            case "float":
                bits.WriteBits((uint)BitConverter.SingleToInt32Bits(value.GetSingle()), 32);
                break;
            case "double":
                Double(bits, value.GetDouble());
                break;
            case "vector" or "quat":
                foreach (var component in Triple(value)) Double(bits, component);
                break;
            case "rotator":
                Rotator(bits, Triple(value), 16);
                break;
            case "movement":
                foreach (var component in Triple(Get(value, "location"))) Double(bits, component);
                var rotation = Triple(Get(value, "rotation"));
                var quantization = Text(value, "quantization", "short");
                if (quantization == "exact")
                {
                    foreach (var component in rotation) bits.WriteBits((uint)BitConverter.SingleToInt32Bits((float)component), 32);
                }
                else
                {
                    Rotator(bits, rotation, quantization switch { "short" => 16, "byte" => 8, _ => throw new InvalidDataException($"Unknown quantization \"{quantization}\".") });
                }

                break;
            case "string":
                bits.WriteString(value.GetString() ?? throw new InvalidDataException("A string field needs a string."));
                break;
            case "tag":
                bits.WriteIntPacked(UInt(value, "index"));
                bits.WriteString(Text(value, "name"));
                break;
            case "array":
                var elements = Items(value);
                bits.WriteIntPacked((uint)elements.Length);
                for (var i = 0; i < elements.Length; i++)
                {
                    if (elements[i].ValueKind == JsonValueKind.Null) continue;
                    bits.WriteIntPacked((uint)i + 1);
                    Fields(bits, elements[i]);
                }

                bits.WriteIntPacked(0);
                break;
            case "struct":
                Fields(bits, value);
                break;
            case "bits":
                var count = checked((int)UInt(value, "count"));
                var data = Convert.FromHexString(Text(value, "hex"));
                if (data.Length != (count + 7) / 8) throw new InvalidDataException($"{count} bits need {(count + 7) / 8} hex bytes, not {data.Length}.");
                bits.WriteBits(data, count);
                break;
            default:
                throw new InvalidDataException($"Unknown field type \"{type}\".");
        }
    }

    /// <summary>Per component a flag bit, then (when set) the angle as a fraction of 360 degrees in <paramref name="size"/> bits, rounded half up.</summary>
    private static void Rotator(BitWriter bits, double[] degrees, int size)
    {
        foreach (var component in degrees)
        {
            var quantized = (ulong)(long)Math.Floor(component * (1 << size) / 360 + 0.5) & ((1UL << size) - 1);
            bits.WriteBit(quantized != 0);
            if (quantized != 0) bits.WriteBits(quantized, size);
        }
    }

    private static void Double(BitWriter bits, double value) => bits.WriteBits((ulong)BitConverter.DoubleToInt64Bits(value), 64);

    private static void Payload(BinaryWriter writer, BitWriter bits)
    {
        writer.Write((uint)bits.BitCount);
        writer.Write(bits.ToArray());
    }

    private static void Chunk(BinaryWriter writer, uint type, Action<BinaryWriter> write)
    {
        using var stream = new MemoryStream();
        using (var data = new BinaryWriter(stream)) write(data);
        var bytes = stream.ToArray();
        writer.Write(type);
        writer.Write(bytes.Length);
        writer.Write(bytes);
    }

    /// <summary>FString: a 32-bit signed length that counts the terminator, the UTF-8 bytes, then a 0 byte.</summary>
    private static void FString(BinaryWriter writer, string value)
    {
        // Unreal's FString serializer stores a string that is not pure ANSI as UTF-16 under a
        // negative length; this stub writes UTF-8 bytes under a positive length for every string.
        var bytes = System.Text.Encoding.UTF8.GetBytes(value);
        writer.Write(bytes.Length + 1);
        writer.Write(bytes);
        writer.Write((byte)0);
    }

    private static uint Ms(double seconds) => checked((uint)Math.Round(seconds * 1000, MidpointRounding.AwayFromZero));

    private static JsonElement? Optional(JsonElement element, string key) =>
        element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out var value) && value.ValueKind != JsonValueKind.Null ? value : null;

    private static JsonElement Get(JsonElement element, string key) => Optional(element, key) ?? throw new InvalidDataException($"Missing \"{key}\".");

    private static string Text(JsonElement element, string key, string? fallback = null) =>
        (Optional(element, key) is { } value ? value.GetString() : fallback) ?? throw new InvalidDataException($"Missing \"{key}\".");

    private static uint UInt(JsonElement element, string key, uint? fallback = null) =>
        Optional(element, key) is { } value ? value.GetUInt32() : fallback ?? throw new InvalidDataException($"Missing \"{key}\".");

    private static JsonElement[] Items(JsonElement element, string key) => Optional(element, key) is { } value ? Items(value) : [];

    private static JsonElement[] Items(JsonElement list) =>
        list.ValueKind == JsonValueKind.Array ? [.. list.EnumerateArray()] : throw new InvalidDataException($"Expected a list, not {list.ValueKind}.");

    private static double[] Triple(JsonElement list)
    {
        var items = Items(list);
        return items.Length == 3 ? [.. items.Select(item => item.GetDouble())] : throw new InvalidDataException("Expected three numbers.");
    }
}
