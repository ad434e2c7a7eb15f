/*
 * Extends a replay descriptor catalog with extra actor, subobject, property and RPC mappings.
 * Three descriptor classes bind replicated property fields or function-parameter handles to typed
 * nullable properties. OpaqueRpcDecoder consumes the rest of an RPC's bit window and keeps the
 * bits as lowercase hex when no parameter layout is modelled. DeepMappings.Extend copies a source
 * catalog and adds subobject paths and descriptors. It then merges new RPC descriptors into
 * matching class net cache definitions, or creates new ones, and hands the result to
 * ReceiverFields.Extend.
 */
using System.Text;

using Replay.Models;
using Replay.Models.Descriptors;
using Replay.Models.Events;
using Replay.Models.Net;
using Replay.Models.Unreal;

using Replay.Encoding.Archives;

using Replay.Unreal.Parsing;
using Replay.Unreal.Reflection;

using Replay.Valorant.Descriptors.Agents;
using Replay.Valorant.Events;

/// <summary>
/// Parameter layout shared by two wall-placing RPCs; the function path comes from the constructor,
/// so one type serves both the Neon and Phoenix RPCs.
/// </summary>
internal sealed class RecordedWallTransformParameters : ExportGroupDescriptor<RecordedWallTransformParameters>
{
    private readonly string _path;
    public RecordedWallTransformParameters(string path) => _path = path;
    public override string Path => _path;
    public override ExportCategory Categories => ExportCategory.Functions;
    public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;
    public override FieldStreamGrammar Grammar => FieldStreamGrammar.OrderedHandling;
    /// <summary>
    /// Passes the same path on, so every payload created from this descriptor reports the same
    /// function path as the descriptor.
    /// </summary>
    public override object CreatePayloadInstance() => new RecordedWallTransformParameters(_path);

    public FQuat? Rotation { get; set; }
    public FVector? Translation { get; set; }
    public FVector? Scale3D { get; set; }

    protected override void Configure()
    {
        // Handles 0, 1 and 2 map to rotation, translation and scale; rotation is read as a
        // normalized quaternion and the other two as plain vectors.
        AddPropertyHandle<FQuat?>(0, "249", x => x.Rotation).NormalizedQuaternion();
        AddPropertyHandle<FVector?>(1, "Translation", x => x.Translation).FVector();
        AddPropertyHandle<FVector?>(2, "Scale3D", x => x.Scale3D).FVector();
    }
}

/// <summary>
/// Binds a property by name instead of by handle and overrides neither Kind nor Grammar, so the
/// base class defaults apply.
/// </summary>
internal sealed class RecordedViewTargetActive : ExportGroupDescriptor<RecordedViewTargetActive>
{
    public override string Path => "/Script/ShooterGame.ViewTargetComponent";
    public override ExportCategory Categories => ExportCategory.Properties;
    public bool? Active { get; set; }
    protected override void Configure()
        => AddProperty<bool?>("bIsActive", x => x.Active).Bool();
}

/// <summary>
/// LifeStateEventsComponent:MulticastReceivePlayerDownedEvent_Point function parameters
/// at handles 0 &amp; 1: ObjectNetGuid references to DamagerCharacter and DownedCharacter.
/// </summary>
internal sealed class RecordedPlayerDowned : ExportGroupDescriptor<RecordedPlayerDowned>
{
    public override string Path => "/Script/ShooterGame.LifeStateEventsComponent:MulticastReceivePlayerDownedEvent_Point";
    public override ExportCategory Categories => ExportCategory.Functions;
    public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;
    public override FieldStreamGrammar Grammar => FieldStreamGrammar.OrderedHandling;
    public NetObjectReference? DamagerCharacter { get; set; }
    public NetObjectReference? DownedCharacter { get; set; }
    protected override void Configure()
    {
        AddPropertyHandle<NetObjectReference?>(0, x => x.DamagerCharacter).ObjectNetGuid();
        AddPropertyHandle<NetObjectReference?>(1, x => x.DownedCharacter).ObjectNetGuid();
    }
}

/// <summary>
/// BitCount is the exact number of bits consumed, Hex is those bits as lowercase hex, and State
/// defaults to a marker saying the parameters were not decoded.
/// </summary>
internal sealed record OpaqueRpcPayload(int BitCount, string Hex, string State = "undecoded-native-rpc-parameters");

/// <summary>
/// Placeholder decoder for native RPCs whose effects we catalogue but whose
/// parameter interior we do not yet model. The reader consumes the remaining bit
/// window so the downstream stream stays in sync; decode-time field granularity
/// degrades to function-level + this payload.
/// </summary>
internal sealed class OpaqueRpcDecoder : IRpcDecoder, IRpcDecoderDescriptor
{
    /// <summary>
    /// Shared instance holds no state, so DeepMappings attaches it to every RPC registered without
    /// a parameter descriptor.
    /// </summary>
    internal static readonly OpaqueRpcDecoder Instance = new();

    public DecodedPayloadResult Decode(ref FieldDecodeContext context, FBitArchive archive)
    {
        // The checked cast throws an overflow exception if the remaining bit count does not fit in
        // an int, before the size budget is checked.
        int bits = checked((int)archive.BitsRemaining);
        // 32768 bits is 4096 bytes, the budget named in the message; a larger window throws
        // instead of being read.
        if (bits > 32768) throw new System.IO.InvalidDataException(
            "Opaque selected RPC exceeds 4KiB budget");
        byte[] bytes = archive.ReadBits(bits).ToArray();
        // Only the hex payload is returned, with an empty field list, so no individual parameter
        // fields are reported for these RPCs.
        return new(new OpaqueRpcPayload(bits, System.Convert.ToHexStringLower(bytes)), 0,
            System.Array.Empty<DecodedReplayField>());
    }
}

/// <summary>Extends a descriptor catalog with additional ability actor, subobject and RPC mappings.</summary>
internal static class DeepMappings
{
    internal const string Neon = "/Game/Characters/Sprinter/S0/Ability_4/GameObject_Sprinter_4_Tunnel.GameObject_Sprinter_4_Tunnel_C";
    internal const string Phoenix = "/Game/Characters/Phoenix/S0/Ability_Q/Production/GameObject_Phoenix_Q_FlameWallManager_Production.GameObject_Phoenix_Q_FlameWallManager_Production_C";
    internal const string Cosmetic = "/Game/Characters/Sprinter/S0/Ability_4/Projectile_Neon_C_Tunnel_Cosmetic.Projectile_Neon_C_Tunnel_Cosmetic_C";
    internal const string NeonProjectile = "/Game/Characters/Sprinter/S0/Ability_4/Projectile_Neon_C_Tunnel.Projectile_Neon_C_Tunnel_C";
    internal const string Rolly = "/Game/Characters/AggroBot/S0/Ability_X/Pawn_Aggrobot_RollyPolly.Pawn_Aggrobot_RollyPolly_C";
    internal const string Possessable = "/Game/Characters/States/PossessableActorComponent.PossessableActorComponent_C";
    internal const string Cooldown = "/Game/Characters/AggroBot/S0/Ability_X/Comp_Aggrobot_X_Cooldown.Comp_Aggrobot_X_Cooldown_C";
    internal const string LifeStateEvents = "/Script/ShooterGame.LifeStateEventsComponent";
    internal const string HarborCove = "/Game/Characters/Mage/S0/Ability_E/GameObject_Mage_E_WorldSmoke.GameObject_Mage_E_WorldSmoke_C";

    /// <summary>
    /// Builds a new catalog instead of changing source: definitions and subobject paths are copied
    /// first, then the additions are applied on top.
    /// </summary>
    internal static DescriptorCatalog Extend(DescriptorCatalog source)
    {
        var catalog = new DescriptorCatalog { PathAliasProvider = source.PathAliasProvider };
        foreach (var definition in source.ExportGroupDefinitions) catalog.Add(definition);
        foreach (var set in source.SubobjectClassPaths) catalog.AddSubobjectClassPath(set.Key, set.Value);
        // "LifeStateEvents" and "LifeStateEventsComponent" both resolve to the same class path, so
        // either subobject name finds the component.
        catalog.AddSubobjectClassPath("Comp_Aggrobot_X_Cooldown", Cooldown);
        catalog.AddSubobjectClassPath("ViewTarget", "/Script/ShooterGame.ViewTargetComponent");
        catalog.AddSubobjectClassPath("LifeStateEvents", LifeStateEvents);
        catalog.AddSubobjectClassPath("LifeStateEventsComponent", LifeStateEvents);
        catalog.Add(new RecordedViewTargetActive());

        catalog.Add(new AbilityActorDescriptor(Cosmetic,
            ignoredNames: new HashSet<string> { "Owner", "Instigator", "ReplicatedMovement" }));
        foreach (string abilityOwnedActor in new[]
        {
            "/Game/Characters/Iris/S0/Ability_X/SonicWave/Ability_Iris_X_SonicWave.Ability_Iris_X_SonicWave_C",
            "/Game/Characters/Iris/S0/Ability_X/SonicWave/GameObject_Iris_X_SonicWave.GameObject_Iris_X_SonicWave_C",
        })
            catalog.Add(new AbilityActorDescriptor(abilityOwnedActor,
                ignoredNames: new HashSet<string>(StringComparer.Ordinal) { "AttachParent", "RelativeScale3D",
                    "AttachComponent", "Owner", "Instigator",
                    "bInPersistentData", "CosmeticRandomSeed", "CreatedByCharacter" }));

        var additions = new Dictionary<string, List<RpcDescriptor>>();
        // Groups RPC descriptors by cls + "_ClassNetCache", the key later compared with each
        // existing class net cache path.
        void Add(string cls, string name, uint handle, ExportGroupDescriptor? parameters = null)
        {
            string key = cls + "_ClassNetCache";
            if (!additions.TryGetValue(key, out var list)) additions[key] = list = [];
            list.Add(new RpcDescriptor
            {
                Name = name, FunctionExportPath = cls + ":" + name, Handle = handle,
                Categories = ExportCategory.Functions,
                ParameterDescriptor = parameters,
                // Opaque fallback for RPCs without a parameter descriptor.
                Decoder = parameters is null ? OpaqueRpcDecoder.Instance : null,
            });
        }

        // For example, this entry is stored under Neon + "_ClassNetCache", and its
        // FunctionExportPath is Neon + ":MulticastAddTunnelPoint", the same path its parameter
        // descriptor reports.
        Add(Neon, "MulticastAddTunnelPoint", 1U, new RecordedWallTransformParameters(Neon + ":MulticastAddTunnelPoint"));
        Add(Phoenix, "MulticastAddSmokeScreenPoint", 1U, new RecordedWallTransformParameters(Phoenix + ":MulticastAddSmokeScreenPoint"));

        // These RPCs have no parameter descriptor, so their bits are captured by the opaque
        // decoder.
        Add(Rolly, "Hide Mesh for Explosion", 0);
        Add(Rolly, "ClientResetRemoteMovementPrediction", 6);
        Add(Possessable, "SetRotation", 2);
        Add(Cooldown, "MulticastCooldownStart", 0);

        Add(LifeStateEvents, "MulticastReceivePlayerDownedEvent_Point", 1, new RecordedPlayerDowned());
        Add(HarborCove, "MulticastCreateShield", 0);
        Add(NeonProjectile, "MulticastStopProjectile", 3);

        // Existing class net caches either pass through unchanged or are rebuilt with the added
        // RPCs merged in.
        foreach (var definition in source.ClassNetCacheDefinitions)
        {
            // Remove both fetches and deletes the entry, so only classes with no existing
            // definition are left in additions afterwards.
            if (additions.Remove(definition.Baseline.Path, out var rpcs) is false)
            {
                catalog.Add(definition);
                continue;
            }
            // Baseline functions whose names match an added RPC are dropped and the added ones
            // appended; a baseline SetRotation on PossessableActorComponent would be replaced by
            // the handle-2 entry.
            var names = rpcs.Select(x => x.Name).ToHashSet();
            catalog.Add(new ClassNetCacheDescriptor(definition.Baseline.Path,
                [.. definition.Baseline.FunctionFields.Where(x => !names.Contains(x.Name)), .. rpcs],
                FieldStreamGrammar.ClassNetCache));
        }
        // Leftover groups have no baseline, so each becomes a new class net cache made only of the
        // added RPCs.
        foreach (var (path, rpcs) in additions)
            catalog.Add(new ClassNetCacheDescriptor(path, rpcs, FieldStreamGrammar.ClassNetCache));

        // The extended catalog goes through ReceiverFields.Extend last, and that result is what
        // callers receive.
        return ReceiverFields.Extend(catalog);
    }
}
