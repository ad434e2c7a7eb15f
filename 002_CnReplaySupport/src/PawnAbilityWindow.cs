/*
 * Turns replay events into per-ability observation rows by acting as the event sink for a
 * selected-prefix read. The static Configure methods add descriptors to a catalog so that the
 * chosen ability's RPCs and actor properties decode. Read builds that catalog, creates one window
 * and hands it, through an enricher, to SelectedPrefixReader. Emit tracks open actor channels in a
 * dictionary keyed by actor net GUID and maps matching spawns, property updates, RPCs, movement
 * and closes to rows. Each row passes through Add's filters and a lazily created movement sampler
 * before Store appends it; Complete flushes the sampler.
 */
using Replay.Models;
using Replay.Models.Descriptors;
using Replay.Models.Events;
using Replay.Models.Net;
using Replay.Models.Unreal;
using Replay.Valorant.Descriptors.Agents;
using Replay.Valorant.Descriptors.Agents.Stealth;
using Replay.Valorant.Events;
using Replay.Valorant.Events.Movement;
using Replay.Valorant.Flashes.Descriptors;
using Replay.Valorant.GameState;

internal sealed class PawnAbilityWindow:IReplayEventSink
{
 /// <summary>
 /// captureStartMs and captureEndMs bound the half-open range of event times that Emit accepts.
 /// When captureWindows is non-null, Add also drops rows outside every window. movementSamplingMs
 /// is handed to the sampler when Add creates it.
 /// </summary>
 PawnAbilityKind kind; int captureStartMs;bool recoveryOnly;int captureEndMs;ReadWindow[]captureWindows;int movementSamplingMs;
 /// <summary>
 /// Class paths that PawnPath accepts. A path matches a candidate either exactly or as "Default__"
 /// followed by the candidate's last dot-separated segment.
 /// </summary>
 public const string Prowler="/Game/Characters/BountyHunter/S0/Ability_4/Pawn_BountyHunter_4_WolfHound.Pawn_BountyHunter_4_WolfHound_C",Decoy="/Game/Characters/Stealth/S0/Ability_4/Pawn_Stealth_4_Decoy_V2.Pawn_Stealth_4_Decoy_V2_C",Gatecrash="/Game/Characters/Stealth/S0/Ability_E/Pawn_Stealth_E_TeleporterMoving_FakeTP.Pawn_Stealth_E_TeleporterMoving_FakeTP_C",StationaryGatecrash="/Game/Characters/Stealth/S0/Ability_E/Pawn_Stealth_E_TeleporterStationary_FakeTP.Pawn_Stealth_E_TeleporterStationary_FakeTP_C",Wingman="/Game/Characters/AggroBot/S0/Ability_Q/Pawn_Aggrobot_SeekerNade.Pawn_Aggrobot_SeekerNade_C",WingmanOrb="/Game/Characters/AggroBot/S0/ReclaimOrbs/GameObject_Aggrobot_Reclaim_Orb_SeekerNade.GameObject_Aggrobot_Reclaim_Orb_SeekerNade_C",WingmanPlantOrb="/Game/Characters/AggroBot/S0/ReclaimOrbs/GameObject_Aggrobot_Reclaim_Orb_SeekerNadePlantSuccessful.GameObject_Aggrobot_Reclaim_Orb_SeekerNadePlantSuccessful_C",Dizzy="/Game/Characters/AggroBot/S0/Ability_E/Projectile_E_Aggrobot_DiscTurret_PowerWave.Projectile_E_Aggrobot_DiscTurret_PowerWave_C",DizzyShot="/Game/Characters/AggroBot/S0/Ability_E/Projectile_Aggrobot_Zamboni_Rocket.Projectile_Aggrobot_Zamboni_Rocket_C",DizzyFalling="/Game/Characters/AggroBot/S0/Ability_E/Projectile_E_Aggrobot_OrbSpawner.Projectile_E_Aggrobot_OrbSpawner_C",DizzyOrb="/Game/Characters/AggroBot/S0/ReclaimOrbs/GameObject_Aggrobot_Reclaim_Orb_Turret.GameObject_Aggrobot_Reclaim_Orb_Turret_C";
 /// <summary>
 /// pawn is the primary class path for the kind and is also the path recorded on pulse and
 /// effectEnd rows. effectPrefix gates effect assets in Play. sampledMovement stays null until the
 /// first row reaches it.
 /// </summary>
 string pawn, effectPrefix;readonly List<Observation>rows=new();RecordedPawnMovement sampledMovement;
 /// <summary>
 /// Every NetGuidExported is fed in here, including those outside the capture range, so Play can
 /// attach asset paths retained for a container.
 /// </summary>
 readonly SourceEffectAssetPaths sourceAssets=new();
 /// <summary>
 /// Keyed by actor net GUID and holding the channel index and matched class path. An entry is set
 /// on a matching spawn and removed on a close with the same channel index. Most RPC and update
 /// cases only fire for GUIDs present here.
 /// </summary>
 readonly Dictionary<uint,(uint Channel,string Path)>channels=new();
 /// <summary>
 /// Holds open continuous effects keyed by actor, object, effect id and source. A stop yields an
 /// effectEnd row only if it removes a key that a play added, so a stop with no earlier play is
 /// ignored.
 /// </summary>
 readonly HashSet<(uint,uint,ulong,string)>effects=new();
 /// <summary>
 /// Deduplicates blind entries by updating actor, object, causing actor, blind id and effect id. An
 /// ActiveBlinds array that is replicated again therefore records each entry only once.
 /// </summary>
 readonly HashSet<(uint,uint,uint,uint,ulong)>blinds=new();
 /// <summary>
 /// Registered on both Gatecrash classes by ConfigureGatecrash, and also used in Emit as the name
 /// filter for gateRpc rows.
 /// </summary>
 internal static readonly string[]GatecrashFunctions=["Play Fake TP Feedback","HideForEnemies","MulticastHandleTeleportStarted"];
 /// <summary>
 /// The defaults capture everything: start 0, end int.MaxValue, no extra windows and a sampling
 /// interval of 0.
 /// </summary>
 public PawnAbilityWindow(PawnAbilityKind kind,int captureStartMs=0,bool recoveryOnly=false,int captureEndMs=int.MaxValue,ReadWindow[]captureWindows=null,int movementSamplingMs=0){
  this.kind=kind;this.captureStartMs=captureStartMs;this.recoveryOnly=recoveryOnly;this.captureEndMs=captureEndMs;this.captureWindows=captureWindows;this.movementSamplingMs=movementSamplingMs;
  // Any kind other than Fakeout, Gatecrash, Wingman or Dizzy falls through to Prowler.
  pawn=kind==PawnAbilityKind.Fakeout?Decoy:kind==PawnAbilityKind.Gatecrash?Gatecrash:kind==PawnAbilityKind.Wingman?Wingman:kind==PawnAbilityKind.Dizzy?Dizzy:Prowler;
  // Wingman and Dizzy share one prefix; Play narrows Wingman effects further.
  effectPrefix=kind==PawnAbilityKind.Fakeout?"FXC_Stealth_4_":kind==PawnAbilityKind.Gatecrash?"FXC_Stealth_E_":kind is PawnAbilityKind.Wingman or PawnAbilityKind.Dizzy?"FXC_Aggrobot_":"FXC_BountyHunter_4_";
 }
 /// <summary>
 /// Reuses the decoder of the single MulticastStopProjectile field as a parameterless decoder;
 /// Single throws unless exactly one such field exists. Each of the two Gatecrash paths gets a
 /// ClassNetCache descriptor holding the three Gatecrash functions.
 /// </summary>
 internal static void ConfigureGatecrash(DescriptorCatalog catalog)
 {
  var noParameters=StealthDescriptors.CreateClassNetCacheDescriptors().SelectMany(c=>c.FunctionFields).Single(f=>f.Name=="MulticastStopProjectile").Decoder;
  foreach(var path in new[]{Gatecrash,StationaryGatecrash})catalog.Add(new ClassNetCacheDescriptor(path+"_ClassNetCache",GatecrashFunctions.Select(name=>new RpcDescriptor{Name=name,FunctionExportPath=path+":"+name,Categories=ExportCategory.ClassNetCacheFunction,Decoder=noParameters}).ToArray()));
 }
 internal IReadOnlyList<Observation>Observations=>rows;
 /// <summary>
 /// Maps an observed path to its canonical candidate, or returns null. Gatecrash, Wingman and Dizzy
 /// accept several classes; other kinds accept only pawn. Example: for Prowler the last segment is
 /// "Pawn_BountyHunter_4_WolfHound_C", so "Default__Pawn_BountyHunter_4_WolfHound_C" returns
 /// Prowler. A null path matches nothing.
 /// </summary>
 string PawnPath(string path)
 {
  foreach(var candidate in kind==PawnAbilityKind.Gatecrash?new[]{Gatecrash,StationaryGatecrash}:kind==PawnAbilityKind.Wingman?new[]{Wingman,WingmanOrb,WingmanPlantOrb}:kind==PawnAbilityKind.Dizzy?new[]{Dizzy,DizzyShot,DizzyFalling,DizzyOrb}:new[]{pawn})
   if(path==candidate||path=="Default__"+candidate.Split('.').Last())return candidate;
  return null;
 }
 /// <summary>
 /// Reads windows[0] and the last element, so windows must be non-empty. Capture ends at the last
 /// window's EndMs. It starts at the first window's StartMs only when selectedLateWindow is set.
 /// The window gets the full list as per-row filters only when remainingWindows is set. Fakeout
 /// adds no extra descriptors.
 /// </summary>
 public static int Read(Stream input,ReadWindow[]windows,string sample,string revision,string branch,PawnAbilityKind kind=PawnAbilityKind.Prowler,bool selectedLateWindow=false,bool recoveryOnly=false,bool remainingWindows=false)
 {
  var catalog=Replay.Valorant.Descriptors.ValorantDescriptors.CreateCatalog();
  if(kind==PawnAbilityKind.Prowler)ConfigureProwler(catalog);
  if(kind==PawnAbilityKind.Gatecrash)ConfigureGatecrash(catalog);
  if(kind==PawnAbilityKind.Wingman)ConfigureWingman(catalog);
  if(kind==PawnAbilityKind.Dizzy)ConfigureDizzy(catalog);
  var window=new PawnAbilityWindow(kind,selectedLateWindow?windows[0].StartMs:0,recoveryOnly,windows[windows.Length-1].EndMs,remainingWindows?windows:null,0);
  // Precedence of the format label: Wingman always uses its selected-window label; otherwise
  // selectedLateWindow picks the Dizzy or Gatecrash label; otherwise the label follows the kind.
  // recoveryOnly then overrides all of these.
  var format=kind==PawnAbilityKind.Wingman?"vector-cn-wingman-selected-window-v1":selectedLateWindow?(kind==PawnAbilityKind.Dizzy?"vector-cn-dizzy-selected-window-v2":"vector-cn-gatecrash-selected-window-v1"):kind==PawnAbilityKind.Fakeout?"vector-cn-fakeout-prefix-v1":kind==PawnAbilityKind.Gatecrash?"vector-cn-gatecrash-prefix-v1":kind==PawnAbilityKind.Dizzy?"vector-cn-dizzy-prefix-v1":"vector-cn-prowler-prefix-v1";
  if(recoveryOnly)format="vector-cn-gekko-recovery-prefix-v1";
  // window.rows is passed directly, so the reader works with the same list that Store fills. The
  // numeric argument is chosen in order: remainingWindows first, then selectedLateWindow, then
  // Prowler against every other kind.
  return SelectedPrefixReader.Read(input,windows,sample,revision,branch,
   format,new Replay.Valorant.Events.ValorantEventEnricher(window),window.rows,ParseProfile.Default,catalog,
   remainingWindows?3600000:selectedLateWindow?1250000:kind==PawnAbilityKind.Prowler?300000:240000,selectedLateWindow,remainingWindows);
 }
 /// <summary>
 /// A row survives only if its time lies in at least one [StartMs, EndMs) window. Example: with
 /// windows [1000,2000) and [5000,6000), a row at 2000 is dropped and one at 5000 is kept. In
 /// recovery mode, movement and remoteMovement rows are dropped before sampling.
 /// </summary>
 void Add(Observation row)
 {
  if(captureWindows!=null&&!captureWindows.Any(w=>w.StartMs<=row.TimeMs&&row.TimeMs<w.EndMs))return;
  if(recoveryOnly&&(row.Kind=="movement"||row.Kind=="remoteMovement"))return;
  (sampledMovement??=new RecordedPawnMovement(movementSamplingMs,Store)).Observe(row);
 }
 void Store(Observation row)
 {
  // The check runs before adding, so the 16385th row throws and the read aborts.
  if(rows.Count>=16384)throw new InvalidDataException("Selected pawn events exceed budget.");
  rows.Add(row);
 }
 /// <summary>
 /// Does nothing if no row ever reached Add's sampler.
 /// </summary>
 internal void Complete()=>sampledMovement?.Complete();
 /// <summary>
 /// Returns null for a missing vector or for any NaN or infinite component, so callers skip those
 /// rows or record no point.
 /// </summary>
 static double[]Point(FVector?value)=>value is {}v&&double.IsFinite(v.X)&&double.IsFinite(v.Y)&&double.IsFinite(v.Z)?[v.X,v.Y,v.Z]:null;
 /// <summary>
 /// Registers actor descriptors for both orb classes, covering the four listed properties with
 /// exact rotator quantization. Registers five Wingman RPCs: two parameterless, two decoding one
 /// named object field, and one decoded by WingmanTypeParameters. The Emit cases for Wingman match
 /// on these payload types.
 /// </summary>
 internal static void ConfigureWingman(DescriptorCatalog catalog)
 {
  var noParameters=StealthDescriptors.CreateClassNetCacheDescriptors().SelectMany(c=>c.FunctionFields).Single(f=>f.Name=="MulticastStopProjectile").Decoder;
  foreach(var orb in new[]{WingmanOrb,WingmanPlantOrb})catalog.Add(new AbilityActorDescriptor(orb,new HashSet<string>{"Owner","Instigator","bHidden","Position"},ERotatorQuantization.Exact));
  catalog.Add(new ClassNetCacheDescriptor(Wingman+"_ClassNetCache",[
   new RpcDescriptor{Name="Activate Seek",FunctionExportPath=Wingman+":Activate Seek",Categories=ExportCategory.ClassNetCacheFunction,Decoder=noParameters},
   new RpcDescriptor{Name="Bot Using Feedback",FunctionExportPath=Wingman+":Bot Using Feedback",Categories=ExportCategory.ClassNetCacheFunction,Decoder=noParameters},
   new RpcDescriptor{Name="HandleTargetSelected",FunctionExportPath=Wingman+":HandleTargetSelected",Categories=ExportCategory.ClassNetCacheFunction,ParameterDescriptor=new AbilityObjectParameters(Wingman+":HandleTargetSelected","TargetCharacter")},
   new RpcDescriptor{Name="Attack",FunctionExportPath=Wingman+":Attack",Categories=ExportCategory.ClassNetCacheFunction,ParameterDescriptor=new AbilityObjectParameters(Wingman+":Attack","AttackTarget")},
   new RpcDescriptor{Name="InitializeTypeOfBot",FunctionExportPath=Wingman+":InitializeTypeOfBot",Categories=ExportCategory.ClassNetCacheFunction,ParameterDescriptor=new WingmanTypeParameters()}
  ]));
 }
 /// <summary>
 /// Maps the InteractableUser subobject to the ReclaimUserDescriptor path and registers that
 /// descriptor. The use-reference case in Emit depends on this. Also registers the orb actor and
 /// three Dizzy RPCs.
 /// </summary>
 internal static void ConfigureDizzy(DescriptorCatalog catalog)
 {
  catalog.AddSubobjectClassPath("InteractableUser",new ReclaimUserDescriptor().Path);
  catalog.Add(new ReclaimUserDescriptor());
  var noParameters=StealthDescriptors.CreateClassNetCacheDescriptors().SelectMany(c=>c.FunctionFields).Single(f=>f.Name=="MulticastStopProjectile").Decoder;
  catalog.Add(new AbilityActorDescriptor(DizzyOrb,new HashSet<string>{"Owner","Instigator","bHidden","Position"},ERotatorQuantization.Exact));
  catalog.Add(new ClassNetCacheDescriptor(Dizzy+"_ClassNetCache",new[]{
   new RpcDescriptor{Name="MulticastOnProjectileFired",FunctionExportPath=Dizzy+":MulticastOnProjectileFired",Categories=ExportCategory.ClassNetCacheFunction,Decoder=noParameters},
   new RpcDescriptor{Name="MulticastPlayProjectileAudio",FunctionExportPath=Dizzy+":MulticastPlayProjectileAudio",Categories=ExportCategory.ClassNetCacheFunction,ParameterDescriptor=new DizzyTargetsParameters()},
   new RpcDescriptor{Name="Destroyed Logic",FunctionExportPath=Dizzy+":Destroyed Logic",Categories=ExportCategory.ClassNetCacheFunction,ParameterDescriptor=new DizzyDestroyedParameters()}
  }));
 }
 /// <summary>
 /// One RPC at handle 0, decoded by ProwlerPulseParameters; the pulse case in Emit matches on that
 /// payload type.
 /// </summary>
 internal static void ConfigureProwler(DescriptorCatalog catalog)
 {
  catalog.Add(new ClassNetCacheDescriptor(
   Prowler+"_ClassNetCache",
   new[] { new RpcDescriptor
   {
    Name="MultiCastSetMinimapPulse",
    FunctionExportPath=Prowler+":MultiCastSetMinimapPulse",
    Handle=0,
    Categories=ExportCategory.ClassNetCacheFunction,
    ParameterDescriptor=new ProwlerPulseParameters()
   } }
  ));
 }
 /// <summary>
 /// The switch takes the first matching case, so order matters. A deleted group, for example, is
 /// ignored by every case below the IsDeleted one.
 /// </summary>
 public void Emit(ReplayEvent ev)
 {
  // Runs before the time check, so exports seen before captureStartMs still supply asset paths
  // later.
  if(ev is NetGuidExported exported)sourceAssets.Observe(exported);
  var ms=SelectedPrefixReader.Milliseconds(ev.TimeSeconds);
  // An event exactly at captureEndMs is excluded.
  if(ms<captureStartMs||ms>=captureEndMs)return;
  switch(ev)
  {
   // Dizzy only. Reclaim and Usable match case-insensitively, while InteractableUser must match
   // exactly.
   case NetGuidExported export when kind==PawnAbilityKind.Dizzy&&(export.Path.Contains("Reclaim",StringComparison.OrdinalIgnoreCase)||export.Path.Contains("Usable",StringComparison.OrdinalIgnoreCase)||export.Path.Contains("InteractableUser",StringComparison.Ordinal)):Add(new("object-export",ms,ev.PacketId,export.NetGuid,null,export.Path,null,null,export.OuterNetGuid));break;
   // Emits up to two rows, one for each field that was decoded and refers to a non-null object.
   case ExportGroupReceived{IsDeleted:false,Payload:ReclaimUserDescriptor user}group when kind==PawnAbilityKind.Dizzy:
    foreach(var(name,target)in new[]{("CurrentUsingComponent",user.CurrentUsingComponent),("Character",user.Character)})
     if(user.HasDecoded(name)&&target is {}used)Add(new("use-reference",ms,ev.PacketId,group.ActorNetGuid,group.ChannelIndex,group.ExportGroupPath,null,name,used.NetGuid,group.PayloadBits,group.ParsedBits,group.WasDecoded,group.ObjectNetGuid,null,null,null,null,null,used.Path));
    break;
   // Non-actor groups on a channel whose spawn matched DizzyOrb. The case precedes the IsDeleted
   // check, so deleted orb components are recorded too.
   case ExportGroupReceived{IsActor:false}group when kind==PawnAbilityKind.Dizzy&&channels.TryGetValue(group.ActorNetGuid,out var orb)&&orb.Path==DizzyOrb:
    Add(new("orb-component",ms,ev.PacketId,group.ActorNetGuid,group.ChannelIndex,group.ExportGroupPath??group.ClassPath??"unresolved",null,null,group.OuterNetGuid,null,null,null,group.ObjectNetGuid,null,null,null,null,null,group.ObjectPath,null,null,null,null,null,new Dictionary<string,uint>{{"class",group.ClassNetGuid},{"outer",group.OuterNetGuid}}));break;
   // Deleted groups not taken above end here, so the later actor-update cases only see live
   // groups.
   case ExportGroupReceived{IsDeleted:true}:break;
   // Tries the replication class, archetype and actor path in that order and keeps the first
   // match. A second spawn with the same GUID overwrites the channel entry.
   case ActorSpawned spawn when new[]{spawn.ReplicationClassPath,spawn.ArchetypePath,spawn.ActorPath}.Any(p=>PawnPath(p)!=null):
    var path=new[]{spawn.ReplicationClassPath,spawn.ArchetypePath,spawn.ActorPath}.Select(PawnPath).First(p=>p!=null);
    channels[spawn.ActorNetGuid]=(spawn.ChannelIndex,path);
    Add(new("spawn",ms,ev.PacketId,spawn.ActorNetGuid,spawn.ChannelIndex,path,Point(spawn.Location)));break;
   // Requires a matching export path and an open channel. Owner and Instigator rows are written
   // only for GUIDs above zero. Movement and position rows need the field decoded and a finite
   // point.
   case ExportGroupReceived{IsActor:true}group when PawnPath(group.ExportGroupPath)!=null&&channels.ContainsKey(group.ActorNetGuid)&&group.Payload is AbilityActorDescriptor actor:
    var references=ActorOwnerReferences.Read(actor);
    foreach(var(role,reference)in new[]{(Role:"Owner",Guid:references.Owner),(Role:"Instigator",Guid:references.Instigator)})if(reference is {}guid&&guid>0)Add(new("reference",ms,ev.PacketId,group.ActorNetGuid,group.ChannelIndex,group.ExportGroupPath,null,role,guid));
    double[] sampled=null;
    if(actor.HasDecoded("ReplicatedMovement"))
    {
     sampled=Point(actor.ReplicatedMovement?.Location);
     if(sampled!=null)Add(new("movement",ms,ev.PacketId,group.ActorNetGuid,group.ChannelIndex,group.ExportGroupPath,sampled));
    }
    if(actor.HasDecoded("Position"))
    {
     var position=Point(actor.Position);
     if(position!=null)Add(new("position",ms,ev.PacketId,group.ActorNetGuid,group.ChannelIndex,group.ExportGroupPath,position,"Position"));
    }
    if(actor.HasDecoded("Hidden")&&actor.Hidden is {}hidden)Add(new("hidden",ms,ev.PacketId,group.ActorNetGuid,group.ChannelIndex,group.ExportGroupPath,null,"bHidden",null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,hidden));
    break;
   // Reached for WingmanDescriptor payloads; AbilityActorDescriptor payloads are taken by the case
   // above. Only channel membership is checked, not the export path.
   case ExportGroupReceived{IsActor:true}group when kind==PawnAbilityKind.Wingman&&channels.ContainsKey(group.ActorNetGuid)&&group.Payload is WingmanDescriptor bot:
    var wingmanReferences=ActorOwnerReferences.Read(bot);
    foreach(var(role,reference)in new[]{(Role:"Owner",Guid:wingmanReferences.Owner),(Role:"Instigator",Guid:wingmanReferences.Instigator)})if(reference is {}guid&&guid>0)Add(new("reference",ms,ev.PacketId,group.ActorNetGuid,group.ChannelIndex,group.ExportGroupPath,null,role,guid));
    if(bot.HasDecoded("ReplicatedMovement"))
    {
     var p=Point(bot.ReplicatedMovement?.Location);if(p!=null)Add(new("movement",ms,ev.PacketId,group.ActorNetGuid,group.ChannelIndex,group.ExportGroupPath,p));
    }
    break;
   // The shooter character GUID is compared with tracked actor GUIDs. An error sentinel aborts the
   // whole read rather than skipping the move.
   case RemoteCharacterMovementReceived movement when channels.TryGetValue(movement.ShooterCharacterNetGuidValue,out var pawnChannel):
    if(movement.Move.ErrorSentinel)throw new InvalidDataException("Pawn movement stream ended with an error sentinel.");
    Add(new("remoteMovement",ms,ev.PacketId,movement.ShooterCharacterNetGuidValue,pawnChannel.Channel,pawnChannel.Path,Point(movement.Move.Position),"RemoteCharacterUpdateBatch",null,null,null,null,null,null,null,null,null,"latest-recorded-move",null,null,null,null,null,null,null,movement.Move.Timestamp));break;
   // A close on a different channel index leaves the entry open. After removal, later RPCs and
   // updates for that GUID are ignored.
   case ActorClosed close when channels.TryGetValue(close.ActorNetGuid,out var opened)&&opened.Channel==close.ChannelIndex:
    Add(new("close",ms,ev.PacketId,close.ActorNetGuid,close.ChannelIndex,opened.Path,null,close.Reason.ToString()));channels.Remove(close.ActorNetGuid);break;
   case RpcReceived rpc when rpc.Payload is ProwlerPulseParameters{}pulse && channels.ContainsKey(rpc.ActorNetGuid):
    // The Pulsate value is recorded only when decoded; the status string distinguishes a decoded
    // argument from a missing one.
    Add(new("pulse",ms,ev.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,pawn,null,rpc.FunctionName,null,rpc.PayloadBits,rpc.ParsedBits,rpc.WasDecoded,rpc.ObjectNetGuid,null,null,null,null,pulse.HasDecoded("Pulsate")?"decoded-argument":"argument-not-recorded",null,rpc.FunctionHandle,null,null,null,pulse.HasDecoded("Pulsate")?pulse.Pulsate:null));break;
   case RpcReceived rpc when kind==PawnAbilityKind.Dizzy&&channels.TryGetValue(rpc.ActorNetGuid,out var dizzy)&&rpc.FunctionName is "MulticastOnProjectileFired" or "MulticastPlayProjectileAudio" or "Destroyed Logic" or "MulticastStopProjectile" or "Pause Expiration Timer" or "Start Shrinking":
    // Keys use the index in the original array, so skipped entries leave gaps. Example: targets [A
    // with GUID 0, B with GUID 7] give {"target:1": 7}. The value is null when the payload is not
    // DizzyTargetsParameters.
    var targets=rpc.Payload is DizzyTargetsParameters{Targets:{}values}?values.Select((target,index)=>(target,index)).Where(x=>x.target.Character is {NetGuid:>0}).ToDictionary(x=>"target:"+x.index,x=>x.target.Character.Value.NetGuid):null;
    Add(new("dizzyRpc",ms,ev.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,dizzy.Path,null,rpc.FunctionName,null,rpc.PayloadBits,rpc.ParsedBits,rpc.WasDecoded,null,null,null,null,null,null,null,rpc.FunctionHandle,null,null,null,rpc.Payload is DizzyDestroyedParameters destroyedParameters&&destroyedParameters.HasDecoded("Destroyed")?destroyedParameters.Destroyed:null,targets));break;
   // Fakeout only. The updating actor need not be tracked; each entry's causing actor must be.
   case ExportGroupReceived{WasDecoded:true}update when kind==PawnAbilityKind.Fakeout&&update.Payload is BlindManagerComponentDescriptor{} blind&&blind.HasDecoded("ActiveBlinds")&&blind.ActiveBlinds!=null:
    foreach(ActiveBlindDescriptor entry in blind.ActiveBlinds)
    {
     // An entry is skipped if its causing actor is untracked or has GUID 0, if its effect id or
     // duration is missing, if the duration is non-finite or negative, or if its key was already
     // recorded.
     if(entry?.CausingActor is not {NetGuid:>0}source||!channels.ContainsKey(source.NetGuid)||entry.EffectId is not {}effect||entry.InitialDuration is not {}seconds||!float.IsFinite(seconds)||seconds<0||!blinds.Add((update.ActorNetGuid,update.ObjectNetGuid,source.NetGuid,entry.BlindId,effect)))continue;
     Add(new("blindEntry",ms,ev.PacketId,update.ActorNetGuid,update.ChannelIndex,"YoruFakeout",null,"CausingActor",source.NetGuid,null,null,null,update.ObjectNetGuid,effect,entry.BlindId,source.NetGuid,seconds,"BlindManagerInitialDuration"));
    }
    break;
   case RpcReceived rpc when kind==PawnAbilityKind.Gatecrash&&channels.ContainsKey(rpc.ActorNetGuid)&&GatecrashFunctions.Contains(rpc.FunctionName):
    Add(new("gateRpc",ms,ev.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,channels[rpc.ActorNetGuid].Path,null,rpc.FunctionName,null,rpc.PayloadBits,rpc.ParsedBits,rpc.WasDecoded,null,null,null,null,null,null,null,rpc.FunctionHandle));break;
   // The Wingman cases are tried by payload type first; the name-only case below catches
   // parameterless calls. The decoded flag requires both the RPC and its field to have decoded.
   case RpcReceived call when kind==PawnAbilityKind.Wingman&&channels.ContainsKey(call.ActorNetGuid)&&call.Payload is AbilityObjectParameters attack:
    Add(new("wingmanRpc",ms,ev.PacketId,call.ActorNetGuid,call.ChannelIndex,channels[call.ActorNetGuid].Path,null,call.FunctionName,attack.Actor?.NetGuid,call.PayloadBits,call.ParsedBits,call.WasDecoded&&attack.HasDecoded("Actor"),null,null,null,null,null,null,null,call.FunctionHandle));break;
   case RpcReceived call when kind==PawnAbilityKind.Wingman&&channels.ContainsKey(call.ActorNetGuid)&&call.Payload is WingmanTypeParameters botType:
    Add(new("wingmanType",ms,ev.PacketId,call.ActorNetGuid,call.ChannelIndex,channels[call.ActorNetGuid].Path,null,call.FunctionName,null,call.PayloadBits,call.ParsedBits,call.WasDecoded&&botType.HasDecoded("IsUtilityBot"),null,null,null,null,null,null,null,call.FunctionHandle,null,null,null,botType.IsUtilityBot));break;
   case RpcReceived call when kind==PawnAbilityKind.Wingman&&channels.ContainsKey(call.ActorNetGuid)&&(call.FunctionName=="Activate Seek"||call.FunctionName=="Bot Using Feedback"||call.FunctionName=="Pause Expiration Timer"||call.FunctionName=="Start Shrinking"):
    Add(new("wingmanRpc",ms,ev.PacketId,call.ActorNetGuid,call.ChannelIndex,channels[call.ActorNetGuid].Path,null,call.FunctionName,null,call.PayloadBits,call.ParsedBits,call.WasDecoded,null,null,null,null,null,null,null,call.FunctionHandle));break;
   // Continuous plays pass an id and source so a later stop can close them. One-shot plays pass
   // null and are never tracked as open.
   case RpcReceived call when call.Payload is EffectManagerPlayContinuousParameters p:Play(call,ms,p,p.EffectId,p.SourceId);break;
   case RpcReceived call when call.Payload is EffectManagerPlayOneShotParameters p:Play(call,ms,p,null,null);break;
   case RpcReceived call when call.Payload is EffectManagerStopContinuousParameters p:
    // effectEnd is written only when the stop's key matches an open play, which also consumes it.
    if(p.EffectId is {}id&&effects.Remove((call.ActorNetGuid,call.ObjectNetGuid,id,p.SourceId)))Add(new("effectEnd",ms,ev.PacketId,call.ActorNetGuid,call.ChannelIndex,pawn,null,null,null,call.PayloadBits,call.ParsedBits,call.WasDecoded,call.ObjectNetGuid,id,null,null,null,null,null,null,null,null,null,null,null,null,null,p.SourceId));break;
  }
 }
 /// <summary>
 /// Drops effects whose asset lacks effectPrefix or whose container GUID is not positive. In
 /// recovery mode the asset must also contain "Reclaim", and Wingman assets must contain one of
 /// four substrings.
 /// </summary>
 void Play<T>(RpcReceived rpc,int ms,EffectManagerPlayParameters<T>effect,ulong?id,string source)where T:EffectManagerPlayParameters<T>
 {
  var asset=effect.EffectContainerPath;if(asset==null||!asset.Contains(effectPrefix,StringComparison.Ordinal)||effect.EffectContainer is not {NetGuid:>0}container)return;
  if(recoveryOnly&&!asset.Contains("Reclaim",StringComparison.Ordinal))return;
  if(kind==PawnAbilityKind.Wingman&&!(new[]{"FXC_Aggrobot_Seeker","FXC_Aggrobot_Q_","FXC_Aggrobot_EnemyBeingTracked","FXC_Aggrobot_Reclaim"}).Any(prefix=>asset.Contains(prefix,StringComparison.Ordinal)))return;
  // Asset paths retained for the container seed the asset map. Tagged object values then fill the
  // reference map.
  var references=new Dictionary<string,uint>(StringComparer.Ordinal);var assets=new Dictionary<string,string>(StringComparer.Ordinal);foreach(var retained in sourceAssets.For(container.NetGuid))assets[retained.Key]=retained.Value;
  foreach(var value in effect.ObjectValues)
  {
   var alias=value.Name?.TagName;
   if(alias!=null&&value.Value is {NetGuid:>0}reference)
   {
    // Repeating a tag with the same GUID is accepted; the same tag with a different GUID aborts
    // the read.
    if(references.TryGetValue(alias,out var previous)&&previous!=reference.NetGuid)throw new InvalidDataException("Repeated effect reference tag.");
    references[alias]=reference.NetGuid;
    // For Dizzy, a reference's own path overwrites any retained asset stored under the same tag.
    if(kind==PawnAbilityKind.Dizzy&&reference.Path is {} retainedAsset)assets[alias]=retainedAsset;
   }
  }
  // Only continuous plays have an id, so only they become open effects.
  if(id is {}opened)effects.Add((rpc.ActorNetGuid,rpc.ObjectNetGuid,opened,source));
  // Takes the first float tagged FXC.Buff.Duration, or null when there is none.
  var duration=effect.FloatValues.FirstOrDefault(v=>v.Name?.TagName=="FXC.Buff.Duration")?.Value;
  Add(new("effect",ms,rpc.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,asset,null,rpc.FunctionName,container.NetGuid,rpc.PayloadBits,rpc.ParsedBits,rpc.WasDecoded,rpc.ObjectNetGuid,id,null,null,null,null,effect.AttachSocket,null,duration,null,null,null,references,null,assets,source));
 }
}
