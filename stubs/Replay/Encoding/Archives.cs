// Stand-in for the maker's Replay.Encoding.Archives (byte and bit archives), written from its callers; see stubs/README.md.
using System.Buffers.Binary;

namespace Replay.Encoding.Archives;

/// <summary>Reading past the end of an archive, or leaving bits that had to be consumed.</summary>
public sealed class ArchiveReadException(string message) : IOException(message);

/// <summary>A little-endian byte archive over a whole replay file.</summary>
public sealed class FBinaryArchive : IDisposable
{
    private readonly ReadOnlyMemory<byte> _data;

    public FBinaryArchive(Stream stream)
    {
        using var copy = new MemoryStream();
        stream.CopyTo(copy);
        _data = copy.ToArray();
    }

    public FBinaryArchive(Memory<byte> data) => _data = data;

    public long Position { get; private set; }

    public long Length => _data.Length;

    public void Seek(long position)
    {
        if (position < 0 || position > Length) throw new ArchiveReadException($"Seek to {position} outside {Length} bytes.");
        Position = position;
    }

    public ReadOnlyMemory<byte> ReadBytes(int count)
    {
        if (count < 0 || count > Length - Position) throw new ArchiveReadException($"Read of {count} bytes at {Position} passes the end.");
        var bytes = _data.Slice((int)Position, count);
        Position += count;
        return bytes;
    }

    public byte ReadByte() => ReadBytes(1).Span[0];

    public uint ReadUInt32() => BinaryPrimitives.ReadUInt32LittleEndian(ReadBytes(4).Span);

    public int ReadInt32() => BinaryPrimitives.ReadInt32LittleEndian(ReadBytes(4).Span);

    public float ReadSingle() => BinaryPrimitives.ReadSingleLittleEndian(ReadBytes(4).Span);

    public double ReadDouble() => BinaryPrimitives.ReadDoubleLittleEndian(ReadBytes(8).Span);

    /// <summary>Unreal's FString: a signed length with its terminator, UTF-8 when positive, UTF-16 when negative.</summary>
    public string ReadFString()
    {
        var length = ReadInt32();
        if (length is > 65536 or < -65536) throw new ArchiveReadException($"String length {length} outside bounds.");
        var text = length >= 0 ? System.Text.Encoding.UTF8.GetString(ReadBytes(length).Span) : System.Text.Encoding.Unicode.GetString(ReadBytes(-2 * length).Span);
        return text.TrimEnd('\0');
    }

    public void Dispose()
    {
    }
}

/// <summary>
/// A bit archive: bit i is bit (i &amp; 7) of byte i &gt;&gt; 3, multi-bit values are little-endian, and reading past
/// the bits it holds throws <see cref="ArchiveReadException"/>.
/// </summary>
public abstract class FBitArchive
{
    private readonly byte[] _data;
    private readonly long _start;
    private readonly long _count;

    protected FBitArchive(byte[] data, long start, long count)
    {
        if (start < 0 || count < 0 || start + count > (long)data.Length * 8) throw new ArchiveReadException($"{count} bits at {start} pass the end of {data.Length} bytes.");
        (_data, _start, _count) = (data, start, count);
    }

    public long BitPosition { get; private set; }

    public long BitsRemaining => _count - BitPosition;

    public bool AtEnd => BitsRemaining == 0;

    public bool ReadBit()
    {
        Need(1);
        var bit = _start + BitPosition++;
        return (_data[bit >> 3] >> (int)(bit & 7) & 1) != 0;
    }

    /// <summary>The next <paramref name="count"/> bits, packed the same way, with zero pad bits.</summary>
    public ReadOnlyMemory<byte> ReadBits(int count)
    {
        Need(count);
        var bytes = new byte[(count + 7) / 8];
        for (var i = 0; i < count; i++)
        {
            if (ReadBit()) bytes[i >> 3] |= (byte)(1 << (i & 7));
        }

        return bytes;
    }

    public ulong ReadUInt(int bits)
    {
        Need(bits);
        ulong value = 0;
        for (var i = 0; i < bits; i++)
        {
            if (ReadBit()) value |= 1UL << i;
        }

        return value;
    }

    public byte ReadByte() => (byte)ReadUInt(8);

    public uint ReadUInt32() => (uint)ReadUInt(32);

    public int ReadInt32() => (int)ReadUInt(32);

    public float ReadSingle() => BitConverter.Int32BitsToSingle(ReadInt32());

    public double ReadDouble() => BitConverter.Int64BitsToDouble((long)ReadUInt(64));

    /// <summary>Unreal's packed int: 8-bit groups, low bit "more follows", seven value bits each, lowest first.</summary>
    public uint ReadIntPacked()
    {
        uint value = 0;
        for (var shift = 0; shift < 35; shift += 7)
        {
            var group = ReadByte();
            value |= (uint)(group >> 1) << shift;
            if ((group & 1) == 0) return value;
        }

        throw new ArchiveReadException("Packed int longer than five groups.");
    }

    /// <summary>An FString: a 32-bit signed length with its terminator, then UTF-8 bytes.</summary>
    public string ReadString()
    {
        var length = ReadInt32();
        if (length < 0 || length > BitsRemaining / 8) throw new ArchiveReadException($"String length {length} outside the archive.");
        return System.Text.Encoding.UTF8.GetString(ReadBits(length * 8).Span).TrimEnd('\0');
    }

    public void SeekBits(long position)
    {
        if (position < 0 || position > _count) throw new ArchiveReadException($"Seek to bit {position} outside {_count} bits.");
        BitPosition = position;
    }

    public void SkipBits(int count)
    {
        Need(count);
        BitPosition += count;
    }

    /// <summary>The next <paramref name="bitCount"/> bits as an archive of their own, starting at bit 0.</summary>
    public FBitArchive ReadSubArchive(int bitCount)
    {
        Need(bitCount);
        var sub = new BitArchiveReader(_data, _start + BitPosition, bitCount);
        BitPosition += bitCount;
        return sub;
    }

    public void EnsureFullyConsumed(string what)
    {
        if (BitsRemaining != 0) throw new ArchiveReadException($"{BitsRemaining} bits left unread in {what}.");
    }

    private void Need(long bits)
    {
        if (bits < 0 || bits > BitsRemaining) throw new ArchiveReadException($"Read of {bits} bits at {BitPosition} passes the end of {_count}.");
    }
}

public sealed class BitArchiveReader : FBitArchive, IDisposable
{
    public BitArchiveReader(byte[] data, int bitCount)
        : base(data, 0, bitCount)
    {
    }

    internal BitArchiveReader(byte[] data, long start, long count)
        : base(data, start, count)
    {
    }

    public void Dispose()
    {
    }
}
