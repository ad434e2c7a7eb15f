/*
 * Turns a stream of replay events into anonymous row objects for export, redacting numeric
 * health-like values and keeping only selected data. Emit dispatches each event by type: spawns
 * and closes keep a per-actor table of point-damage receivers, export groups and RPCs go through
 * Fields/Value or DamageRecipient, and every row passes through Add, which buffers it in Rows or
 * hands it to the output callback under a row cap. Because DamageRecipient reads the receiver
 * table, spawn and close events must arrive in stream order before the damage RPCs that depend on
 * them. Opaque RPC payloads that have a native plan are queued during Emit and become extra rows
 * only when FlushNative is later called with the export schemas. Check is a self-test showing that
 * a heal amount never reaches serialized rows.
 */
using Replay.Models.Descriptors;
using Replay.Models.Descriptors.Tuples;
using Replay.Models.Events;
using Replay.Models.Net;
using Replay.Models.Unreal;
using System.Collections;
using System.Reflection;
using System.Text.Json;
using Replay.Valorant.Combat;
using Replay.Valorant.Descriptors.Patches;

internal sealed class DeepFieldCapture : IReplayEventSink
{
    /// <summary>
    /// Shared by plan loading and by schema serialization in FlushNative.
    /// </summary>
    static readonly JsonSerializerOptions NativeJson = new(JsonSerializerDefaults.Web){PropertyNameCaseInsensitive=true};
    /// <summary>
    /// Plans are keyed by their Path, so a duplicate Path makes ToDictionary throw; since this runs
    /// from a static initializer, a missing resource or bad JSON fails on first use of the class.
    /// </summary>
    static Dictionary<string,NativeRpcPlan> LoadPlans(){using var s=typeof(DeepFieldCapture).Assembly.GetManifestResourceStream("Vector.NativeRpcPlans.json")!;return JsonSerializer.Deserialize<NativeRpcPlan[]>(s,NativeJson)!.ToDictionary(p=>p.Path);}
    static readonly Dictionary<string,NativeRpcPlan> NativePlans=LoadPlans();
    /// <summary>
    /// Must run after all Emit calls: each queued RPC needs both a plan for its export path and a
    /// schema whose PathName equals that path, and any RPC lacking either, or whose Bind returns
    /// null, is dropped without a row.
    /// </summary>
    internal void FlushNative(IEnumerable<Replay.Models.Results.ReplayExportGroupSummary> schemas)
    {
        // Duplicate PathName values make ToDictionary throw; each summary is kept as a JsonElement
        // so it can be embedded in the row as is.
        var s=schemas.ToDictionary(s=>s.PathName,s=>JsonSerializer.SerializeToElement(s,NativeJson));
        foreach(var (ev,preceding) in nativePending)
        {
            if(!NativePlans.TryGetValue(ev.FunctionExportPath,out var plan) || !s.TryGetValue(plan.Path,out var schema))continue;
            var bound=NativeRpcParameters.Bind(schema,plan);
            if(bound==null)continue;
            // The cast holds because Emit only queues RPCs whose payload is OpaqueRpcPayload.
            var p=(OpaqueRpcPayload)ev.Payload;
            var values=NativeRpcParameters.Decode(bound,p.BitCount,p.Hex);
            // groupExportId is the 1-based row number of the deepRpc row written for the same
            // event; for example, with 41 rows already added, Emit queued 42 and the deepRpc row
            // became row 42.
            Add(new{rowType="deepNativeRpc",time=SelectedPrefixReader.Milliseconds(ev.TimeSeconds),packetId=ev.PacketId,actorNetGuid=ev.ActorNetGuid,objectNetGuid=ev.ObjectNetGuid,classPath=ev.ClassPath,functionName=ev.FunctionName,functionExportPath=ev.FunctionExportPath,functionHandle=ev.FunctionHandle,groupExportId=preceding,fields=values,typeEvidence=plan.TypeEvidence,schema,fieldMeaningOmitted="literal-native-parameters-not-world-heading-or-gameplay-result"});
        }
        // Clearing stops a second flush from writing the same native rows again.
        nativePending.Clear();
    }
    internal readonly List<object> Rows=new();
    /// <summary>
    /// Holds the RPC with the row number its deepRpc row received; capped at 32,768 entries in
    /// Emit.
    /// </summary>
    readonly List<(RpcReceived Event,int PrecedingExportId)> nativePending=new();
    /// <summary>
    /// ObjectNetGuids of field-less export groups already written once.
    /// </summary>
    readonly HashSet<uint> unknownSeen=new();
    /// <summary>
    /// eventCounts is keyed by group path and counts kept groups even when their row is later
    /// skipped; rpcCounts is keyed by "ClassPath:FunctionName" and counts only RPCs that get a row.
    /// </summary>
    readonly Dictionary<string,int> omitted=new(), rpcCounts=new(), eventCounts=new();
    /// <summary>
    /// Actor NetGuid to the channel it spawned on, plus a flag set only for the turret class;
    /// DamageRecipient uses it to accept point damage on these actors whatever the damage type.
    /// </summary>
    readonly Dictionary<uint,(uint Channel,bool Killjoy)> pointReceiverChannels=new();
    /// <summary>
    /// Counts every row, including those passed to output and native rows from FlushNative.
    /// </summary>
    int rowCount;
    readonly Action<object>? output;
    internal DeepFieldCapture(Action<object>? output=null){this.output=output;}
    /// <summary>
    /// The check comes before the increment, so exactly 1,000,000 rows are allowed and the next one
    /// throws.
    /// </summary>
    void Add(object row){if(rowCount>=1_000_000)throw new InvalidDataException("Deep field row budget exceeded"); rowCount++; if(output==null)Rows.Add(row);else output(row);}
    const string RecipientDamageExport="/Script/ShooterGame.DamageableComponent:MulticastNotifyDamage_Base";
    /// <summary>
    /// Calls to this export are the "point" case in DamageRecipient; calls to the one above use the
    /// non-point type list.
    /// </summary>
    const string ObjectDamageExport="/Script/ShooterGame.DamageableComponent:MulticastNotifyDamage_Point";
    const string HarborCoveReplicationClass="/Game/Characters/Mage/S0/Ability_E/GameObject_Mage_E_WorldSmoke";
    const string TurretReplicationClass="/Game/Characters/Killjoy/S0/Ability_E/Pawn_Killjoy_E_Turret";
    /// <summary>
    /// The first three damage types here also add the recorded damage vectors, and the fourth adds
    /// DamageOrigin alone, in DamageRecipient.
    /// </summary>
    const string NeonDamageType="/Game/Characters/Sprinter/S0/Ability_X/DmgType_Sprinter_X_LightningGun.DmgType_Sprinter_X_LightningGun_C";
    const string JettDaggerDamageType="/Game/Characters/Wushu/S0/Ability_X/DmgType_Wushu_X_Dagger.DmgType_Wushu_X_Dagger_C";
    const string JettBurstDamageType="/Game/Characters/Wushu/S0/Ability_X/DmgType_Wushu_X_Dagger_Burst.DmgType_Wushu_X_Dagger_Burst_C";
    const string SovaLaserDamageType="/Game/Characters/Hunter/S0/Ability_X/DmgType_Hunter_X_Laser.DmgType_Hunter_X_Laser_C";
    /// <summary>
    /// Matched case-insensitively by field name, not type, so a list or nested group under one of
    /// these names is redacted whole.
    /// </summary>
    static readonly HashSet<string> NumericSecrets=new(StringComparer.OrdinalIgnoreCase){"Amount","HealTaken","DecayApplied","LifeResult","DeltaLife","Life","Health","CurrentHealth","Damage","DamageTaken","Shield","Shields","MaxHealth"};
    static readonly HashSet<string> RecipientDamageTypes=new(StringComparer.Ordinal)
    {
        "/Game/Characters/Clay/S0/Ability_E/DmgType_Clay_E_Boomba.DmgType_Clay_E_Boomba_C","/Game/Characters/Hunter/S0/Ability_4/DmgType_Hunter_4_Molotov.DmgType_Hunter_4_Molotov_C","/Game/Characters/Hunter/S0/Ability_X/DmgType_Hunter_X_Laser.DmgType_Hunter_X_Laser_C","/Game/Characters/Breach/S0/Ability_4/DmgType_Breach_4_FusionBlast.DmgType_Breach_4_FusionBlast_C","/Game/Characters/Smonk/S0/Ability_Q/DebuffKnife/DecayLauncher/DmgType_Smonk_Decay_Pulse.DmgType_Smonk_Decay_Pulse_C","/Game/Characters/Sarge/S0/Ability_Molotov/DmgType_Sarge_Fire.DmgType_Sarge_Fire_C","/Game/Characters/Sarge/S0/Ability_OrbitalStrike/DmgType_OrbitalLaser.DmgType_OrbitalLaser_C","/Game/Characters/Phoenix/S0/Ability_4/Production/DmgType_Phoenix_4_Fire_Production.DmgType_Phoenix_4_Fire_Production_C","/Game/Characters/Guide/S0/Ability_Q/DmgType_Guide_Q_PossessableScout.DmgType_Guide_Q_PossessableScout_C","/Game/Characters/Pandemic/S0/Ability_X/DmgType_Pandemic_Decay.DmgType_Pandemic_Decay_C","/Game/Characters/AggroBot/S0/Ability_4/DmgType_Aggrobot_PatchDoT.DmgType_Aggrobot_PatchDoT_C","/Game/Characters/Cashew/S0/Ability_X/DmgType_Cashew_X_Airstrike.DmgType_Cashew_X_Airstrike_C","/Game/Characters/BountyHunter/S0/Global/DmgType_BountyHunter_Decay_Seize.DmgType_BountyHunter_Decay_Seize_C","/Game/Characters/BountyHunter/S0/Global/DmgType_BountyHunter_Decay_Nightfall.DmgType_BountyHunter_Decay_Nightfall_C","/Game/Characters/Killjoy/S0/Ability_4/DmgType_Killjoy_4_Bees.DmgType_Killjoy_4_Bees_C"
    };
    /// <summary>
    /// Only consulted for the point export, and skipped when the actor is a registered point
    /// receiver.
    /// </summary>
    static readonly HashSet<string> PointRecipientDamageTypes=new(StringComparer.Ordinal)
    {
        "/Game/Characters/Clay/S0/Ability_4/DmgType_Clay_4_Projectile_Primary_Explosion.DmgType_Clay_4_Projectile_Primary_Explosion_C","/Game/Characters/Clay/S0/Ability_4/DmgType_Clay_4_Projectile_Secondary_Explosion.DmgType_Clay_4_Projectile_Secondary_Explosion_C","/Game/Characters/Clay/S0/Ability_X/DmgType_Clay_X_Rocket.DmgType_Clay_X_Rocket_C","/Game/Characters/Grenadier/S0/Ability_Q/DmgType_Grenadier_StickyGrenade.DmgType_Grenadier_StickyGrenade_C","/Game/Characters/Gumshoe/S0/Ability_4/DamageType_Gumshoe_4_Tripwire.DamageType_Gumshoe_4_Tripwire_C","/Game/Characters/Cashew/S0/Ability_Q/DmgType_Cashew_Q_ShellShockGrenade.DmgType_Cashew_Q_ShellShockGrenade_C","/Game/Characters/Cashew/S0/Ability_E/DmgType_Cashew_E_Missile.DmgType_Cashew_E_Missile_C",NeonDamageType,JettDaggerDamageType,JettBurstDamageType
    };
    /// <summary>
    /// Damage types whose EquippableUsed reference is kept.
    /// </summary>
    static readonly HashSet<string> EquipmentDamageTypes=new(StringComparer.Ordinal)
    {
        "/Game/Characters/Cashew/S0/Ability_E/DmgType_Cashew_E_Missile.DmgType_Cashew_E_Missile_C",NeonDamageType,JettDaggerDamageType,JettBurstDamageType
    };
    static readonly string[] RecordedDamageVectors={"DamageOrigin","DamageDirection","DamageImpactLocation","DamageImpactNormal"};
    static readonly string[] RecipientReferences={"DamageCauser","EventInstigatorPawn","DamagerPlayerState","Character"};
    /// <summary>
    /// The order of checks matters: redaction precedes the depth check so redacted fields never
    /// recurse, and strings are handled before the IEnumerable branch so they are not split into
    /// characters.
    /// </summary>
    object? Value(object? value,string name,int depth=0)
    {
        if(value==null)return null;
        if(NumericSecrets.Contains(name))return new{redacted=true,kind=value.GetType().Name};
        // Nested groups and list items each add one level, so values nested more than seven levels
        // deep become a marker.
        if(depth>7)return new{redacted=true,reason="depth-budget",kind=value.GetType().Name};
        if(value is NetObjectReference r)return new{kind="reference",netGuid=r.NetGuid};
        if(value is FVector v)return new{kind="vector",coordinateFrame="unspecified",v.X,v.Y,v.Z};
        if(value is FGameplayTag tag)return new{kind="gameplayTag",tag.TagIndex,tag.TagName};
        if(value is FQuat q)return new{kind="quaternion",q.X,q.Y,q.Z,q.W};
        if(value is FRepMovement movement)return new{kind="recordedMovement",movement.Location,movement.Rotation};
        if(value is ExportGroupDescriptor d) return Fields(d,depth+1);
        // Bools and strings come back unchanged; enums become their name text.
        if(value is bool or string || value.GetType().IsEnum){var text=value.ToString();return text==null || value is bool ? value : text;}
        if(value is byte or sbyte or short or ushort or int or uint or long or ulong or float or double) return value;
        // Items inherit the parent's field name, so redaction by name also applies inside lists;
        // more than 65,536 items throws.
        if(value is IEnumerable e){var xs=new List<object?>();foreach(var item in e){if(xs.Count>=65_536)throw new InvalidDataException("Deep literal array budget exceeded");xs.Add(Value(item,name,depth+1));}return xs;}
        // Any other type, such as decimal or char, is reduced to its type name so its value never
        // appears in a row.
        return new{kind=value.GetType().FullName};
    }
    /// <summary>
    /// Walks only the property names marked decoded, reads each by its field's TargetProperty or by
    /// reflection on the same name, and keys the result by ExportName when a field entry exists; a
    /// name that matches no property is left out, and a repeated key keeps the last value.
    /// </summary>
    Dictionary<string,object?> Fields(ExportGroupDescriptor d,int depth=0)
    {
        var result=new Dictionary<string,object?>();
        foreach(var decodedProperty in d.DecodedProperties)
        {
            if(decodedProperty is "RemoteCharacterUpdatesArray" or "ReplicatedCameraTransform" or "ReplayLastTransformUpdateTimeStamp")continue;
            var field=d.Fields.FirstOrDefault(x=>x.PropertyName==decodedProperty);
            var p=field?.TargetProperty ?? d.GetType().GetProperty(decodedProperty);
            if(p!=null)result[field?.ExportName ?? decodedProperty]=Value(p.GetValue(d),decodedProperty,depth);
        }
        return result;
    }
    /// <summary>
    /// Lists every declared field with whether it was decoded, but no values; Emit writes this only
    /// for MulticastNotifyHeal rows.
    /// </summary>
    object?[] Shape(ExportGroupDescriptor? d)=>d==null?Array.Empty<object?>():d.Fields.Select(f=>new{handle=f.Handle,exportName=f.ExportName,propertyName=f.PropertyName,decoded=d.HasDecoded(f.PropertyName ?? ""),kind=f.TargetProperty?.PropertyType.FullName}).Cast<object?>().ToArray();
    /// <summary>
    /// Keeps only decoded fields; node arrays are turned into nested field lists, and other values
    /// go into the row unchanged.
    /// </summary>
    static object?[] GridFields(ExportGroupDescriptor descriptor)=>descriptor.Fields.Where(field=>field.PropertyName!=null&&descriptor.HasDecoded(field.PropertyName)).Select(field=>{
        object? value=field.TargetProperty?.GetValue(descriptor);
        if(value is CellularPatchNode[] nodes)
        {
            if(nodes.Length>65_536)throw new InvalidDataException("Native grid node budget exceeded");
            value=nodes.Select(GridFields).ToArray();
        }
        return (object?)new{handle=field.Handle,exportName=field.ExportName,propertyName=field.PropertyName,value};
    }).ToArray();
    /// <summary>
    /// Returns null to drop the RPC row entirely, otherwise a dictionary of allowed references
    /// only, with the damage type's path as the single path kept.
    /// </summary>
    Dictionary<string,object?>? DamageRecipient(RpcReceived rpc,ExportGroupDescriptor? desc)
    {
        bool point=rpc.FunctionExportPath==ObjectDamageExport;
        // Any other function routed here by name also returns null, so it produces no row.
        if(point==false && rpc.FunctionExportPath!=RecipientDamageExport)return null;
        if(desc==null || !DecodedSourceFields.TryValue(desc,"DamageType",out var damageTypeValue) || damageTypeValue is not NetObjectReference damageType || damageType.Path==null)return null;
        // The non-short-circuit & always runs TryGetValue so channel is set for the check at 111;
        // for the non-point export the result is always false.
        bool parentedPointDamage=pointReceiverChannels.TryGetValue(rpc.ActorNetGuid,out var channel) & point;
        // Example: a point call on a registered receiver passes with any damage type, while a
        // non-point call passes only if its type is in RecipientDamageTypes.
        if(!(point ? parentedPointDamage || PointRecipientDamageTypes.Contains(damageType.Path) : RecipientDamageTypes.Contains(damageType.Path)))return null;
        var result=new Dictionary<string,object?>{["DamageType"]=new{kind="reference",netGuid=damageType.NetGuid,relatedObjectPath=damageType.Path}};
        foreach(var name in RecipientReferences)if(DecodedSourceFields.TryValue(desc,name,out var value) && value is NetObjectReference r)result[name]=new{kind="reference",netGuid=r.NetGuid};
        // Since && binds tighter than ||, EquippableUsed is kept for equipment damage types or for
        // point damage on a receiver whose flag is set.
        if(EquipmentDamageTypes.Contains(damageType.Path) || parentedPointDamage && channel.Killjoy)
            if(DecodedSourceFields.TryValue(desc,"EquippableUsed",out var equippableUsed) && equippableUsed is NetObjectReference equippable)
                result["EquippableUsed"]=new{kind="reference",netGuid=equippable.NetGuid};
        if(damageType.Path is NeonDamageType or JettDaggerDamageType or JettBurstDamageType)
            foreach(var name in RecordedDamageVectors)
                if(DecodedSourceFields.TryValue(desc,name,out var value) && value is FVector vector)
                    result[name]=Value(vector,name);
        if(damageType.Path==SovaLaserDamageType && DecodedSourceFields.TryValue(desc,"DamageOrigin",out var sovaOrigin) && sovaOrigin is FVector sovaVector)
            result["DamageOrigin"]=Value(sovaVector,"DamageOrigin");
        return result;
    }
    /// <summary>
    /// Events other than spawns, closes, exports, export groups and RPCs are ignored.
    /// </summary>
    public void Emit(ReplayEvent ev)
    {
        int t=SelectedPrefixReader.Milliseconds(ev.TimeSeconds);
        if(ev is ActorSpawned spawn)
        {
            // Both the short class path and the form with the generated class suffix match; any
            // other spawn for the same NetGuid removes its entry so a reused NetGuid does not keep
            // an old role.
            switch(spawn.ReplicationClassPath)
            {
                case HarborCoveReplicationClass or "/Game/Characters/Mage/S0/Ability_E/GameObject_Mage_E_WorldSmoke.GameObject_Mage_E_WorldSmoke_C":pointReceiverChannels[spawn.ActorNetGuid]=(spawn.ChannelIndex,false);break;
                case TurretReplicationClass or "/Game/Characters/Killjoy/S0/Ability_E/Pawn_Killjoy_E_Turret.Pawn_Killjoy_E_Turret_C":pointReceiverChannels[spawn.ActorNetGuid]=(spawn.ChannelIndex,true);break;
                default:pointReceiverChannels.Remove(spawn.ActorNetGuid);break;
            }
            Add(new{rowType="actorSpawn",time=t,packetId=ev.PacketId,spawn}); return;
        }
        if(ev is ActorClosed close)
        {
            // Only a close on the channel the actor was registered with clears it; closes write no
            // row.
            if(pointReceiverChannels.TryGetValue(close.ActorNetGuid,out var channel) && channel.Channel==close.ChannelIndex)
                pointReceiverChannels.Remove(close.ActorNetGuid);
            return;
        }
        if(ev is NetGuidExported exported) {Add(new{rowType="deepExport",time=t,packetId=ev.PacketId,exported.NetGuid,exported.Path,exported.OuterNetGuid});return;}
        if(ev is ExportGroupReceived g)
        {
            // Groups count as owner data when under the characters path, not actors, or named with
            // Controller or PlayerState; an empty path with a non-actor group still qualifies.
            var path=g.ExportGroupPath??g.ClassPath??""; bool owner=path.StartsWith("/Game/Characters/",StringComparison.Ordinal)||!g.IsActor||path.Contains("Controller")||path.Contains("PlayerState");
            bool equipment=!owner && g.IsActor && path.StartsWith("/Game/Equippables/Guns/",StringComparison.Ordinal);
            if(!owner && !equipment)return;
            // Counted before the drops at the two returns below.
            eventCounts[path]=eventCounts.GetValueOrDefault(path)+1;
            var fields=new Dictionary<string,object?>();
            if(g.Payload is ExportGroupDescriptor d)
            {
                // Equipment groups keep only their Owner reference, so one without it ends with no
                // fields and is dropped next.
                if(!equipment)fields=Fields(d);
                else if(DecodedSourceFields.TryValue(d,"Owner",out var ownerValue) && ownerValue is NetObjectReference)fields["Owner"]=Value(ownerValue,"Owner");
            }
            if(equipment && fields.Count==0)return;
            // For these two paths, a reference field at the handle fixed per path is added under a
            // fixed name as its raw object value.
            if(path is "/Script/ShooterGame.JammedCharacterComponent" or "/Script/ShooterGame.AresInventory")
                foreach(var f in g.Fields)if(f.Value.Kind==DecodedFieldValueKind.Reference && (path=="/Script/ShooterGame.JammedCharacterComponent" ? f.Handle==2 : f.Handle==26))fields[path=="/Script/ShooterGame.JammedCharacterComponent"?"AuthActiveJammers":"SlotModifiers"]=f.Value.ObjectValue;
            // A non-deleted group with no fields is written only the first time its ObjectNetGuid
            // appears; deleted groups are always written.
            if(fields.Count==0 && !g.IsDeleted && !unknownSeen.Add(g.ObjectNetGuid)) return; // keep finite unknown-family exemplars
            Add(new{rowType="deepGroup",time=t,packetId=ev.PacketId,g.ActorNetGuid,g.ObjectNetGuid,g.IsActor,g.IsDeleted,path,objectPath=g.ObjectPath,classPath=g.ClassPath,outerPath=g.OuterPath,g.OuterNetGuid,g.ClassNetGuid,g.PayloadBits,g.ParsedBits,g.WasDecoded,g.DecodedFieldCount,kind=g.Payload?.GetType().FullName,fields});
            return;
        }
        if(ev is not RpcReceived rpc)return;
        // Heal RPCs are the only ones whose row carries declaredShape.
        bool stale=rpc.FunctionName=="MulticastNotifyHeal";
        var descriptor=rpc.Payload as ExportGroupDescriptor;
        // "Damage" matches case-insensitively but "SectionLifeChange" case-sensitively; other RPCs
        // get full decoded fields, or an empty set when the payload is not a descriptor.
        bool damageSummary=rpc.FunctionName.Contains("Damage",StringComparison.OrdinalIgnoreCase)||rpc.FunctionName.Contains("SectionLifeChange");var rpcFields=damageSummary?DamageRecipient(rpc,descriptor):descriptor==null?new():Fields(descriptor);
        // Null can only come from DamageRecipient.
        if(rpcFields==null)return;
        // The node grid is added only when the payload was decoded and its parsed bits equal its
        // payload bits.
        if(rpc.FunctionExportPath=="/Script/ShooterGame.CellularPatch:NetMulticastUpdateNodeGrid" && rpc.ClassPath=="/Game/Characters/Thorne/S0/Ability_4/Patch_Thorne_4_SlowField_Production.Patch_Thorne_4_SlowField_Production_C" &&
            descriptor is CellularPatchNodeGridParameters grid && rpc.WasDecoded && rpc.PayloadBits==rpc.ParsedBits)
            rpcFields["NodeGridFieldsByHandle"]=GridFields(grid);
        // These RPCs are dropped after field extraction but before being counted.
        if(rpc.FunctionName.Contains("RemoteCharacter")) return;
        string key=$"{rpc.ClassPath}:{rpc.FunctionName}";rpcCounts[key]=rpcCounts.GetValueOrDefault(key)+1;
        if(rpc.Payload is OpaqueRpcPayload && NativePlans.ContainsKey(rpc.FunctionExportPath))
        {
            if(nativePending.Count>=32_768)throw new InvalidDataException("Native parameter pending budget");
            // rowCount+1 is the row number Add gives the deepRpc row written just below, which
            // FlushNative links back to.
            nativePending.Add((rpc,rowCount+1));
        }
        // valuesWerePopulated is false for opaque payloads even when WasDecoded is set, since
        // their bits are carried raw in opaqueLiteralPayload.
        Add(new{rowType="deepRpc",time=t,packetId=ev.PacketId,rpc.ActorNetGuid,rpc.ObjectNetGuid,rpc.ClassPath,rpc.FunctionName,rpc.FunctionExportPath,rpc.FunctionHandle,rpc.PayloadBits,rpc.ParsedBits,valuesWerePopulated=rpc.WasDecoded && rpc.Payload is not OpaqueRpcPayload,opaqueLiteralPayload=rpc.Payload as OpaqueRpcPayload,rpc.DecodedFieldCount,kind=rpc.Payload?.GetType().FullName,fields=rpcFields,declaredShape=stale?Shape(descriptor):null});
    }
    /// <summary>
    /// Feeds an export, an export group and a heal RPC into a buffering capture and fails if the
    /// heal amount appears in any serialized row; it returns 0 when it passes.
    /// </summary>
    internal static int Check()
    {
        var c=new DeepFieldCapture();
        c.Emit(new NetGuidExported(0,0,1,"/Game/Characters/AggroBot/Test",0));
        // Amount must be marked decoded, otherwise Fields would skip it and the test would pass
        // without exercising redaction.
        var heal=new MulticastNotifyHealParameters{Amount=987_654,EventInstigator=new(12,null)};heal.MarkDecoded("Amount");heal.MarkDecoded("EventInstigator");
        c.Emit(new ExportGroupReceived(0,0,1,1,1,true,false,0,"/Game/Characters/AggroBot/Test",ExportGroupKind.Actor,Replay.Models.Descriptors.ExportCategory.FullActor,1,0,null,"Native",null,16,16,true,heal,2,Array.Empty<DecodedReplayField>()));
        c.Emit(new RpcReceived(0,0,1,2,1,"/Script/ShooterGame.DamageableComponent","MulticastNotifyHeal",heal.Path,6,Replay.Models.Descriptors.ExportCategory.FullComponent,16,16,true,heal,2,Array.Empty<DecodedReplayField>()));
        var json=new JsonSerializerOptions(JsonSerializerDefaults.Web);
        // JSON writes the number without separators, so a plain text search finds any copy that
        // escaped redaction.
        foreach(var row in c.Rows)if(JsonSerializer.Serialize(row,json).Contains("987654"))throw new InvalidDataException("Numeric heal leaked");
        Console.WriteLine("{\"passed\":true,\"rowShapesSerialized\":3,\"redactionChecked\":true,\"vrfRead\":false}");return 0;
    }
    /// <summary>
    /// unknownFamilies is the number of distinct ObjectNetGuids whose field-less group was written.
    /// </summary>
    internal object Summary()=>new{rows=rowCount,omitted,eventCounts,rpcCounts,unknownFamilies=unknownSeen.Count,vrfRead=false};
}
