// Stand-in tooling: writes the stand-in's own replay files (stubs/README.md); this is the mirror of its bit reader.
namespace ReplayWriter;

/// <summary>Writes bits as FBitArchive reads them: bit i is bit (i &amp; 7) of byte i &gt;&gt; 3, values lowest bit first.</summary>
public sealed class BitWriter
{
    private readonly List<byte> _bytes = [];

    public int BitCount { get; private set; }

    public void WriteBit(bool bit)
    {
        if ((BitCount & 7) == 0) _bytes.Add(0);
        if (bit) _bytes[^1] |= (byte)(1 << (BitCount & 7));
        BitCount++;
    }

    /// <summary>The low <paramref name="count"/> bits of <paramref name="value"/>, lowest first.</summary>
    public void WriteBits(ulong value, int count)
    {
        ArgumentOutOfRangeException.ThrowIfGreaterThan((uint)count, 64u, nameof(count));
        for (var i = 0; i < count; i++) WriteBit((value >> i & 1) != 0);
    }

    /// <summary>The first <paramref name="count"/> bits of <paramref name="data"/>, packed the same way.</summary>
    public void WriteBits(ReadOnlySpan<byte> data, int count)
    {
        ArgumentOutOfRangeException.ThrowIfGreaterThan((uint)count, (uint)data.Length * 8, nameof(count));
        for (var i = 0; i < count; i++) WriteBit((data[i >> 3] >> (i & 7) & 1) != 0);
    }

    /// <summary>Unreal's packed int: 8-bit groups of seven value bits shifted left by one, low bit "more follows".</summary>
    public void WriteIntPacked(uint value)
    {
        do
        {
            WriteBits((value & 0x7F) << 1 | (value > 0x7F ? 1u : 0u), 8);
            value >>= 7;
        }
        while (value != 0);
    }

    /// <summary>A 32-bit signed length that counts the terminator, the UTF-8 bytes, then a 0 byte.</summary>
    public void WriteString(string value)
    {
        var bytes = System.Text.Encoding.UTF8.GetBytes(value);
        WriteBits((uint)(bytes.Length + 1), 32);
        WriteBits(bytes, bytes.Length * 8);
        WriteBits(0, 8);
    }

    public byte[] ToArray() => [.. _bytes];
}
