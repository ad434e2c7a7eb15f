using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Tracks actors whose class matches a binding and turns their spawns, exports, RPCs, movement and
/// closes into observations through the callback. Handle returns true when an event belonged to a
/// tracked actor, even if no row was emitted.
/// </summary>
internal sealed class SourceMotionCapture
{
    private readonly Action<Observation> emit;
    private readonly string stopKind;
    private readonly bool? stopFlag;
    private readonly bool rotation;
    private int parameterRows;
    private int parameterRpcs;
    private readonly Dictionary<string, SourceMotionBinding> aliases = new(); private readonly Dictionary<uint,(uint Channel,string Path)> actors=new();
    public IReadOnlyDictionary<uint,(uint Channel,string Path)> Actors=>actors;
    public SourceMotionCapture(IEnumerable<SourceMotionBinding> bindings, Action<Observation> emit, string stopKind = "stop", bool? stopFlag = null, bool rotation = false)
    {
        this.emit = emit; this.stopKind = stopKind; this.stopFlag = stopFlag; this.rotation = rotation;
        foreach (var b in bindings)
        {
            // Each binding is reachable by its full path and by its default-object name.
            // "/Game/X/Foo.Foo_C" also registers "Default__Foo_C". A duplicate path or short name
            // throws from Add.
            aliases.Add(b.Path, b);
            aliases.Add("Default__" + b.Path.Split('.').Last(), b);
        }
    }
    /// <summary>
    /// This reuses the stealth MulticastStopProjectile decoder for every binding with a stop
    /// handle. First throws if that decoder is absent.
    /// </summary>
    public static void ConfigureStops(Replay.Models.Descriptors.DescriptorCatalog catalog,IEnumerable<SourceMotionBinding> bindings){ var stop= Replay.Valorant.Descriptors.Agents.Stealth.StealthDescriptors.CreateClassNetCacheDescriptors().SelectMany(c=>c.FunctionFields).First(f=>f.Name=="MulticastStopProjectile").Decoder!;
 foreach(var b in bindings.Where(b=>b.StopHandle is not null)) catalog.Add(new Replay.Models.Descriptors.ClassNetCacheDescriptor(b.Path+"_ClassNetCache",new[]{new Replay.Models.Descriptors.RpcDescriptor{Name="MulticastStopProjectile",FunctionExportPath=b.Path+":MulticastStopProjectile",Handle=b.StopHandle,Categories=Replay.Models.Descriptors.ExportCategory.Parameters,Decoder=stop}},Replay.Models.Descriptors.FieldStreamGrammar.ClassNetCache));
 if(bindings.Any(b=>b.Path=="/Game/Characters/AggroBot/S0/Ability_Q/Pawn_Aggrobot_SeekerNade.Pawn_Aggrobot_SeekerNade_C")) PawnAbilityWindow.ConfigureWingman(catalog);
 if(bindings.Any(b=>b.Path=="/Game/Characters/AggroBot/S0/Ability_E/Projectile_E_Aggrobot_DiscTurret_PowerWave.Projectile_E_Aggrobot_DiscTurret_PowerWave_C")) PawnAbilityWindow.ConfigureDizzy(catalog);
 }
    private static double[]? Point(Replay.Models.Unreal.FVector? p)=> p is { X: var x,Y: var y,Z: var z }&&double.IsFinite(x)&&double.IsFinite(y)&&double.IsFinite(z)?new[]{x,y,z}:null;
    /// <summary>
    /// Named arguments are placed into the matching Observation positions, and every other position
    /// stays null.
    /// </summary>
    private void Emit(string kind,int ms,Replay.Models.Events.ReplayEvent ev,uint actor,uint? channel,string path,double[]? position=null,string? name=null,uint? reference=null,int? payloadBits=null,int? parsedBits=null,bool? decoded=null,uint? objectNetGuid=null,string? note=null,string? field=null,int? functionHandle=null,bool? flag=null,uint? timestamp=null,Dictionary<string,string>? paths=null,float? single=null,double[]? angles=null,double? number=null,int? parameterIndex=null)
 =>emit(new Observation(kind,ms,ev.PacketId,actor,channel,path,position,name,reference,payloadBits,parsedBits,decoded,objectNetGuid,null,null,null,null,note,field,functionHandle,null,null,null,flag,null,timestamp,paths,null,null,single,null,null,null,null,angles,null,number,parameterIndex));
    /// <summary>
    /// Decoded is always true here, because this is only reached after EmitParameters has confirmed
    /// a full decode.
    /// </summary>
    private void EmitFunction(string kind,int ms,Replay.Models.Events.RpcReceived rpc,string path,int index,string field,double[]? position=null,uint? reference=null,bool? flag=null,float? single=null,double? number=null)
 =>Emit(kind,ms,rpc,rpc.ActorNetGuid,rpc.ChannelIndex,path,position,rpc.FunctionName,reference,rpc.PayloadBits,rpc.ParsedBits,true,rpc.ObjectNetGuid,field:field,functionHandle:rpc.FunctionHandle,flag:flag,single:single,number:number,parameterIndex:index);
    public bool Handle(Replay.Models.Events.ReplayEvent ev,int ms)
    {
 switch(ev)
 {
  case Replay.Models.Events.ActorSpawned n:
  {
   // This takes the first of the three paths that is registered, then stores the binding's own
   // Path, so Default__ names resolve back to it.
   var bd=new[]{n.ReplicationClassPath,n.ArchetypePath,n.ActorPath}.Where(p=>p is not null&&aliases.ContainsKey(p)).Select(p=>aliases[p!]).FirstOrDefault();
   if(bd is null)return false;
   // Spawning a GUID that is still tracked, with no close in between, throws.
   actors.Add(n.ActorNetGuid,(n.ChannelIndex,bd.Path));
   Emit("spawn",ms,n,n.ActorNetGuid,n.ChannelIndex,bd.Path,Point(n.Location));
   return true;
  }
  case Replay.Models.Events.ExportGroupReceived r when r.IsActor&&!r.IsDeleted&&r.Payload is Replay.Models.Descriptors.IDecodedPayload dp&&actors.TryGetValue(r.ActorNetGuid,out var ba):
   Reference(r,dp,ba.Path,ms);Motion(r,dp,ba.Path,ms);
   return true;
  // The order of the cases matters. A parameter function that is also a phase function gets a
  // phase row and then its parameters. The tripwire and stop cases come before the phase-only
  // case, so they take priority over it.
  case Replay.Models.Events.RpcReceived v when actors.TryGetValue(v.ActorNetGuid,out var b)&&(aliases[b.Path].ParameterFunctions??Array.Empty<string>()).Contains(v.FunctionName,StringComparer.Ordinal)&&v.FunctionExportPath==b.Path+":"+v.FunctionName:
   if((aliases[b.Path].PhaseFunctions??Array.Empty<string>()).Contains(v.FunctionName,StringComparer.Ordinal))
    Emit("phase",ms,v,v.ActorNetGuid,v.ChannelIndex,b.Path,name:v.FunctionName,payloadBits:v.PayloadBits,parsedBits:v.ParsedBits,decoded:v.WasDecoded,objectNetGuid:v.ObjectNetGuid,functionHandle:v.FunctionHandle);
   EmitParameters(v,ms,b.Path);
   return true;
  // The tripwire RPC is consumed for a tracked actor even when PairedWire was not decoded.
  case Replay.Models.Events.RpcReceived rpc when rpc.Payload is Replay.Valorant.Descriptors.Agents.Gumshoe.TripwireEnemyParameters tripwire&&actors.TryGetValue(rpc.ActorNetGuid,out var actor):
   if(tripwire.HasDecoded("PairedWire")&&tripwire.PairedWire is {} wire)
    Emit("rpcReference",ms,rpc,rpc.ActorNetGuid,rpc.ChannelIndex,actor.Path,name:rpc.FunctionName,reference:wire.NetGuid,payloadBits:rpc.PayloadBits,parsedBits:rpc.ParsedBits,decoded:rpc.WasDecoded,objectNetGuid:rpc.ObjectNetGuid,field:"PairedWire",functionHandle:rpc.FunctionHandle);
   return true;
  case Replay.Models.Events.RpcReceived sr when actors.TryGetValue(sr.ActorNetGuid,out var sa)&&sr.FunctionExportPath==sa.Path+":MulticastStopProjectile":
   Emit(stopKind,ms,sr,sr.ActorNetGuid,sr.ChannelIndex,sa.Path,name:sr.FunctionName,payloadBits:sr.PayloadBits,parsedBits:sr.ParsedBits,decoded:sr.WasDecoded,functionHandle:sr.FunctionHandle,flag:stopFlag);
   return true;
  case Replay.Models.Events.RpcReceived pr when actors.TryGetValue(pr.ActorNetGuid,out var pa)&&(aliases[pa.Path].PhaseFunctions??Array.Empty<string>()).Contains(pr.FunctionName,StringComparer.Ordinal)&&pr.FunctionExportPath==pa.Path+":"+pr.FunctionName:
   Emit("phase",ms,pr,pr.ActorNetGuid,pr.ChannelIndex,pa.Path,name:pr.FunctionName,payloadBits:pr.PayloadBits,parsedBits:pr.ParsedBits,decoded:pr.WasDecoded,objectNetGuid:pr.ObjectNetGuid,functionHandle:pr.FunctionHandle);
   return true;
  case Replay.Models.Events.RpcReceived fr when fr.Payload is Replay.Valorant.Flashes.Descriptors.SkyeSetFlashDurationParameters fp&&actors.TryGetValue(fr.ActorNetGuid,out var fa)&&fa.Path=="/Game/Characters/Guide/S0/Ability_E/GameObject_Guide_E_HawkFlash_FlashSource.GameObject_Guide_E_HawkFlash_FlashSource_C"&&fp.HasDecoded("MaxFlashDuration")&&fp.MaxFlashDuration is {} d&&double.IsFinite(d):
   Emit("sourceParameter",ms,fr,fr.ActorNetGuid,fr.ChannelIndex,fa.Path,name:"MaxFlashDuration",payloadBits:fr.PayloadBits,parsedBits:fr.ParsedBits,decoded:fr.WasDecoded,objectNetGuid:fr.ObjectNetGuid,functionHandle:fr.FunctionHandle,number:d);
   return true;
  // Pawn movement is keyed by the character GUID and is used only for bindings of kind "pawn".
  case Replay.Valorant.Events.Movement.RemoteCharacterMovementReceived move when actors.TryGetValue(move.ShooterCharacterNetGuidValue,out var mover)&&aliases[mover.Path].Kind=="pawn":
   if(move.Move.ErrorSentinel)throw new InvalidDataException("Pawn movement ended with an error sentinel.");
   Emit("remoteMovement",ms,move,move.ShooterCharacterNetGuidValue,mover.Channel,mover.Path,Point(move.Move.Position),"RemoteCharacterUpdateBatch",note:"latest-recorded-move",timestamp:move.Move.Timestamp);
   return true;
  case Replay.Models.Events.ActorClosed c when actors.TryGetValue(c.ActorNetGuid,out var closed)&&closed.Channel==c.ChannelIndex:
   Emit("close",ms,c,c.ActorNetGuid,c.ChannelIndex,closed.Path,name:c.Reason.ToString());
   actors.Remove(c.ActorNetGuid);
   return true;
 }
 return false;
    }
    /// <summary>
    /// Owner and Instigator are reported only when non-zero. Reference fields also carry their
    /// target path when it is known.
    /// </summary>
    private void Reference(Replay.Models.Events.ExportGroupReceived g,Replay.Models.Descriptors.IDecodedPayload p,string path,int ms){
 var owners=Replay.Models.Descriptors.ActorOwnerReferences.Read(p);
 foreach(var (role,next) in new[]{("Owner",owners.Owner),("Instigator",owners.Instigator)})if(next>0)Emit("reference",ms,g,g.ActorNetGuid,g.ChannelIndex,path,name:role,reference:next);
 foreach(var (name,reference) in DecodedSourceFields.References(p,aliases[path].ReferenceFields??Array.Empty<string>()))
  Emit("reference",ms,g,g.ActorNetGuid,g.ChannelIndex,path,name:name,reference:reference.NetGuid,paths:reference.Path is {} target?new Dictionary<string,string>{{name,target}}:null);
    }
    private void Motion(Replay.Models.Events.ExportGroupReceived g,Replay.Models.Descriptors.IDecodedPayload p,string path,int ms){
 // The payload is only known as an interface, so the movement is read by reflection. Rotation is
 // added only when it was requested and all three angles are finite.
 if(p.HasDecoded("ReplicatedMovement")&&p.GetType().GetProperty("ReplicatedMovement")?.GetValue(p) is Replay.Models.Unreal.FRepMovement replicated&&Point(replicated.Location)is {}d)
   Emit("movement",ms,g,g.ActorNetGuid,g.ChannelIndex,path,d,decoded:g.WasDecoded,angles:rotation&&replicated.Rotation is {Pitch:var rx,Yaw:var ry,Roll:var rz}&&float.IsFinite(rx)&&float.IsFinite(ry)&&float.IsFinite(rz)?new double[]{rx,ry,rz}:null);
 if(p.HasDecoded("Position")&&p.GetType().GetProperty("Position")?.GetValue(p) is Replay.Models.Unreal.FVector v&&Point(v)is {} pos)Emit("position",ms,g,g.ActorNetGuid,g.ChannelIndex,path,pos,"Position");
 // Spatial vectors become position rows. Other vectors are split into one number row per axis,
 // because their coordinate space is not known.
 foreach(var (field,vector,spatial) in DecodedSourceFields.Vectors(p,aliases[path].VectorFields??Array.Empty<string>()))
 {
  var value=Point(vector);if(value is null)continue;
  if(spatial)Emit("position",ms,g,g.ActorNetGuid,g.ChannelIndex,path,value,field,payloadBits:g.PayloadBits,parsedBits:g.ParsedBits,decoded:g.WasDecoded);
  else foreach(var (axis,number) in new[]{("X",value[0]),("Y",value[1]),("Z",value[2])})
    Emit("vectorField",ms,g,g.ActorNetGuid,g.ChannelIndex,path,null,field,payloadBits:g.PayloadBits,parsedBits:g.ParsedBits,decoded:g.WasDecoded,note:"literal-vector-component-coordinate-space-unspecified",field:axis,number:number);
 }
 // "Deployed" is always queried, and Distinct stops a binding that also lists it from being read
 // twice.
 foreach(var (flagName,flagValue) in DecodedSourceFields.Flags(p,new[]{"Deployed"}.Concat(aliases[path].FlagFields??Array.Empty<string>()).Distinct(StringComparer.Ordinal)))Emit("flag",ms,g,g.ActorNetGuid,g.ChannelIndex,path,name:flagName,flag:flagValue);
 foreach(var field in aliases[path].DoubleFields??Array.Empty<string>())
  if(DecodedSourceFields.TryValue(p,field,out var value)&&value is double number&&double.IsFinite(number))
   Emit("doubleField",ms,g,g.ActorNetGuid,g.ChannelIndex,path,name:field,payloadBits:g.PayloadBits,parsedBits:g.ParsedBits,decoded:g.WasDecoded,field:field,number:number);
    }
    private void EmitParameters(Replay.Models.Events.RpcReceived rpc,int ms,string path)
    {
 // Every parameter RPC takes the next index, including incomplete ones, and all rows from one RPC
 // share that index.
 int index=parameterRpcs++;
 // A payload that did not decode or left bits unparsed yields one incomplete row and nothing more.
 if(rpc.Payload is not Replay.Models.Descriptors.IDecodedPayload parameters||!rpc.WasDecoded||rpc.PayloadBits!=rpc.ParsedBits)
  {
   Emit("functionParametersIncomplete",ms,rpc,rpc.ActorNetGuid,rpc.ChannelIndex,path,name:rpc.FunctionName,payloadBits:rpc.PayloadBits,parsedBits:rpc.ParsedBits,decoded:false,objectNetGuid:rpc.ObjectNetGuid,functionHandle:rpc.FunctionHandle,parameterIndex:index);
   return;
  }
 if(path=="/Game/Characters/AggroBot/S0/Ability_E/Projectile_E_Aggrobot_DiscTurret_PowerWave.Projectile_E_Aggrobot_DiscTurret_PowerWave_C"&&rpc.Payload is DizzyTargetsParameters dizzy&&dizzy.Targets is {} targets)
 {
  // More than 64 targets throws. Null characters are skipped, but their array position is kept in
  // the field name.
  if(targets.Length>64)throw new InvalidDataException("Dizzy target reference budget exceeded.");
  for(int i=0;i<targets.Length;i++)if(targets[i].Character is {} target)
  {
   EmitFunction("functionReference",ms,rpc,path,index,"TargetedShooterCharacters:"+i,reference:target.NetGuid);
  }
  return;
 }
 foreach(var field in parameters.DecodedProperties)
 {
  // This budget counts every decoded property across all RPCs for the lifetime of the capture.
  // Unsupported types count too, and property 8193 throws.
  if(++parameterRows>8192)throw new InvalidDataException("Function parameter budget exceeded.");
  var value=parameters.GetType().GetProperty(field)?.GetValue(parameters);
  // The seeker pawn's "Actor" field is renamed by function, but only reference rows use the new
  // name.
  var name=path=="/Game/Characters/AggroBot/S0/Ability_Q/Pawn_Aggrobot_SeekerNade.Pawn_Aggrobot_SeekerNade_C"&&field=="Actor"?rpc.FunctionName switch{"HandleTargetSelected"=>"TargetCharacter","Attack"=>"AttackTarget",_=>field}:field;
  if(value is Replay.Models.Unreal.FVector v&&Point(v) is {} point)
   EmitFunction("functionVector",ms,rpc,path,index,field,point);
  else if(value is Replay.Valorant.Descriptors.Agents.Cable.CableSplinePoint[] { Length:>=2 and <=129 } points&&points.All(p=>p?.Position is {} position&&Point(position) is not null))
   for(int i=0;i<points.Length;i++)
   {EmitFunction("functionVector",ms,rpc,path,index,"Points:"+i,Point(points[i]!.Position));}
  else if(value is double number&&double.IsFinite(number))EmitFunction("functionDouble",ms,rpc,path,index,field,number:number);
  else if(value is float single&&float.IsFinite(single))EmitFunction("functionFloat",ms,rpc,path,index,field,single:single);
  else if(value is int or uint)EmitFunction("functionInteger",ms,rpc,path,index,field,number:Convert.ToDouble(value,System.Globalization.CultureInfo.InvariantCulture));
  else if(value is Replay.Models.Net.NetObjectReference reference)
  {
   EmitFunction("functionReference",ms,rpc,path,index,name,reference:reference.NetGuid);
  }
  else if(value is bool flag)EmitFunction("functionFlag",ms,rpc,path,index,field,flag:flag);
 }
    }
}
