namespace Replay.Models.Descriptors.Tuples;

/// <summary>One field of a replay's net-field export group: the handle it is sent under, its name and checksum.</summary>
public sealed record NetFieldExport(uint Handle, string Name, uint CompatibleChecksum);
