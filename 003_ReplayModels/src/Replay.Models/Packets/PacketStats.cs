/*
 * Holds only the packet count of a read.
 */
namespace Replay.Models.Packets;

public sealed record PacketStats(int PacketCount);
