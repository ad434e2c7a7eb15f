/*
 * Describes a replicated actor class default, identified by its full asset class path, that
 * carries two object references, Owner and Instigator.
 */
using Replay.Models.Descriptors;
using Replay.Models.Net;
using Replay.Unreal.Parsing;

internal sealed class PhoenixWallDescriptor : ExportGroupDescriptor<PhoenixWallDescriptor>
{
    public override string Path => "/Game/Characters/Phoenix/S0/Ability_Q/Production/GameObject_Phoenix_Q_FlameWallManager_Production.GameObject_Phoenix_Q_FlameWallManager_Production_C";
    public override ExportCategory Categories => ExportCategory.ProductionPawnGameplay;
    public override ExportGroupKind Kind => ExportGroupKind.ActorClassDefault;
    public NetObjectReference? Owner { get; set; }
    public NetObjectReference? Instigator { get; set; }
    protected override void Configure()
    {
        // Both references carry the Forensic category and are read as object network GUIDs.
        AddProperty(x => x.Owner, ExportCategory.Forensic).ObjectNetGuid();
        AddProperty(x => x.Instigator, ExportCategory.Forensic).ObjectNetGuid();
    }
}
