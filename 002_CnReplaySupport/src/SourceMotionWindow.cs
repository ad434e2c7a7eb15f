/*
 * Turns a replay event stream into capped observation rows describing effect lifecycles,
 * possession flags and a few object exports for selected source classes, keeping only events
 * inside the requested time windows. Read builds the filtered profile bindings and a descriptor
 * catalog, then drives SelectedPrefixReader with this sink as the event receiver. Emit hands each
 * in-window event first to a lazily created SourceMotionCapture; events it does not consume are
 * matched against effect start, update and stop RPCs. Each row goes through a lazily created
 * RecordedPawnMovement sampler before Store appends it. Starts are paired with later updates and
 * stops through a shared key table and a running ordinal.
 */
using System.Buffers.Binary;
using System.Collections;
using System.Linq.Expressions;
using Replay.Models;
using Replay.Models.Descriptors;
using Replay.Models.Events;
using Replay.Valorant;
using Replay.Valorant.Descriptors;
using Replay.Valorant.Events;
using Replay.Valorant.Flashes.Descriptors;
using Replay.Models.Unreal;
using Replay.Models.Net;

internal sealed class SourceMotionWindow : IReplayEventSink
{
    /// <summary>
    /// Windows are half-open: an event at StartMs is kept and one at EndMs is dropped.
    /// </summary>
    ReadWindow[]? readWindows;
    SourceMotionBinding[]? motionBindings;
    int movementSamplingMs;
    int rowLimit;

    /// <summary>
    /// This is the same list Read hands to SelectedPrefixReader, and Store is the only method that
    /// appends to it.
    /// </summary>
    readonly List<Observation> rows;
    readonly HashSet<string> effectPaths,proofPaths;
    readonly string[] effectPrefixes;
    readonly bool captureAssetProof,captureReclaim;
    /// <summary>
    /// Maps (actor, object, effect id, source id) to every start recorded under that key, as the
    /// start's asset path and its ordinal. Repeated starts under one key extend the list instead of
    /// replacing it.
    /// </summary>
    readonly Dictionary<(uint Actor,uint Object,ulong EffectId,string SourceId),List<(string Path,int Index)>> activeEffects;
    /// <summary>
    /// Keeps each start list after its stop, so a later stop with the same key can still be
    /// reported against those starts.
    /// </summary>
    readonly Dictionary<(uint Actor,uint Object,ulong EffectId,string SourceId),List<(string Path,int Index)>> stoppedEffects;
    readonly SourceEffectAssetPaths sourceAssets;
    /// <summary>
    /// A single counter shared by starts, one-shots, updates and stops, so each of those rows gets
    /// a distinct, increasing ordinal.
    /// </summary>
    int effectIndex;
    /// <summary>
    /// Created on first Add with the sampling interval, so every row passes through the sampler
    /// before it reaches Store.
    /// </summary>
    RecordedPawnMovement? sampledMovement;
    SourceMotionCapture? motion;
    public SourceMotionWindow(ReadWindow[] windows,SourceMotionBinding[] bindings,int pawnMovementSamplingMs=0,
        int observationLimit=65536)
    { readWindows=windows;motionBindings=bindings;movementSamplingMs=pawnMovementSamplingMs;rowLimit=observationLimit;rows=[];
      // Ordinal comparison, so path matching is exact and case-sensitive.
      effectPaths=new(motionBindings.SelectMany(b=>b.EffectPaths??[]),StringComparer.Ordinal);
      proofPaths=new(motionBindings.Where(b=>b.EffectPathProof).SelectMany(b=>b.EffectPaths??[]),StringComparer.Ordinal);
      effectPrefixes=motionBindings.SelectMany(b=>b.EffectPrefixes??[]).Distinct().ToArray();
      // When set, NetGuidExported events feed the asset map and never reach the window or motion
      // logic in Emit.
      captureAssetProof=motionBindings.Any(b=>b.EffectPathProof);
      captureReclaim=motionBindings.Any(b=>b.Path=="/Game/Characters/AggroBot/S0/Ability_E/Projectile_E_Aggrobot_DiscTurret_PowerWave.Projectile_E_Aggrobot_DiscTurret_PowerWave_C");
      sourceAssets=new();activeEffects=new();stoppedEffects=new();}

    internal IReadOnlyList<Observation> Observations=>rows;

    internal IEnumerable<(uint Guid,string Path,uint OuterGuid)> AssetHints(string[] terms)
        =>sourceAssets.Hints(terms);

    /// <summary>
    /// Returns the result of SelectedPrefixReader.Read, which fills sink.rows. Without classPaths,
    /// all current profiles are bound.
    /// </summary>
    public static int Read(Stream input,ReadWindow[] windows,string sample,string revision,string branch,string[]? classPaths=null)
    { SourceMotionBinding[] bindings=classPaths is null ? SourceMotionProfiles.Current :
        [..SourceMotionProfiles.Current.Where(p=>classPaths.Contains(p.Path,StringComparer.Ordinal))];
      // Requires 1 to 32 distinct paths, and the number of matched profiles must equal the number
      // of paths. For example, ["A","A"] fails the distinct check, and ["A","Unknown"] yields one
      // binding against two paths and is rejected.
      if(classPaths is not null&&(classPaths.Length is<1 or>32||classPaths.Distinct(StringComparer.Ordinal).Count()!=classPaths.Length||
        bindings.Length!=classPaths.Length))
          throw new InvalidDataException("Motion classes must be distinct known profiles.");
      SourceMotionWindow sink=new(windows,bindings);
      DescriptorCatalog descriptors=ValorantDescriptors.CreateCatalog();
      // Stop configuration must be registered on the catalog before reading starts, because the
      // catalog is passed to the reader.
      SourceMotionCapture.ConfigureStops(descriptors,bindings);
      // Pawn profiles need enriched events, so the enricher wraps the sink and forwards to it.
      // Otherwise the reader calls the sink directly.
      IReplayEventSink events=bindings.Any(p=>p.Kind=="pawn")?new ValorantEventEnricher(sink):sink;
      return SelectedPrefixReader.Read(input,windows,sample,revision,branch,"vector-cn-source-motion-v1",
        events,sink.rows,ParseProfile.Default,descriptors);}

    public void Emit(ReplayEvent ev)
    { if(captureAssetProof&&ev is NetGuidExported ng)
      { sourceAssets.Observe(ng);
        if(captureReclaim&&ng.Path is "Usable"or"InteractableUser"or"WhileUsingUsableState")
        { int ngm=SelectedPrefixReader.Milliseconds(ev.TimeSeconds);
          if(readWindows!.Any(w=>w.StartMs<=ngm&&ngm<w.EndMs))
              Add(new("object-export",ngm,ev.PacketId,ng.NetGuid,null,ng.Path,AttachComponent:ng.OuterNetGuid));}
        return;}
      int ms=SelectedPrefixReader.Milliseconds(ev.TimeSeconds);
      // With a window [1000,2000), ms 1999 passes and ms 2000 returns here.
      if(!readWindows!.Any(w=>w.StartMs<=ms&&ms<w.EndMs))return;
      motion??=new(motionBindings!,Add,"stop");
      // A true result means the motion capture consumed the event, so no effect or possession rows
      // are made from it.
      if(motion.Handle(ev,ms))return;

      if(captureReclaim&&ev is ExportGroupReceived{IsDeleted:false,Payload:ReclaimUserDescriptor payload}export)
      { foreach((string id,NetObjectReference? reference)in new(string,NetObjectReference?)[]
          {("CurrentUsingComponent",payload.CurrentUsingComponent),("Character",payload.Character)})
        { if(payload.HasDecoded(id)&&reference is{} value)
              Add(new("use-reference",ms,ev.PacketId,export.ActorNetGuid,export.ChannelIndex,export.ExportGroupPath,
                Function:id,AttachComponent:value.NetGuid,ObjectNetGuid:export.ObjectNetGuid,
                PropertyPath:value.Path,PayloadBits:export.PayloadBits,ParsedBits:export.ParsedBits,Decoded:export.WasDecoded));}
        return;}
      // Only component updates for actors already tracked by the motion capture, with a decoded
      // IsPossessed field, produce a flag row.
      if(ev is ExportGroupReceived{IsActor:false,IsDeleted:false,
        Payload:PossessableActorComponentDescriptor{IsPossessed:bool possessed}component}possession&&
        motion.Actors.TryGetValue(possession.ActorNetGuid,out var actor)&&
        component.HasDecoded("IsPossessed"))
          Add(new("componentFlag",ms,ev.PacketId,possession.ActorNetGuid,possession.ChannelIndex,actor.Path,
            Function:"IsPossessed",ValuePresent:possessed,ObjectNetGuid:possession.ObjectNetGuid,
            Decoded:possession.WasDecoded,PayloadBits:possession.PayloadBits,ParsedBits:possession.ParsedBits));

      if(ev is not RpcReceived rpc)return;
      // A continuous start needs a container path, a selected asset and an effect id. Without an
      // id, it cannot be paired with later updates or stops.
      if(rpc.Payload is EffectManagerPlayContinuousParameters play&&play.EffectContainerPath is{} path
        &&SelectedEffect(path,play.EffectContainer?.NetGuid)
        &&play.EffectId is{} effectId)
      { int i=CaptureEffect(rpc,ms,play,path,effectId,play.SourceId);
        var key=(rpc.ActorNetGuid,rpc.ObjectNetGuid,effectId,play.SourceId);
        // A second start under the same key appends, so the list length shows how many starts the
        // key holds.
        if(!activeEffects.TryGetValue(key,out var starts))activeEffects.Add(key,starts=[]);
        starts.Add(new(path,i));}
      else if(rpc.Payload is EffectManagerPlayOneShotParameters shot&&shot.EffectContainerPath is{} shotPath
        &&SelectedEffect(shotPath,shot.EffectContainer?.NetGuid))
      { CaptureEffect(rpc,ms,shot,shotPath,null,null);}
      else if(rpc.Payload is EffectManagerUpdateContinuousParameters{EffectId:{} updateId}update
        &&activeEffects.TryGetValue(new(rpc.ActorNetGuid,rpc.ObjectNetGuid,updateId,update.SourceId),out var updateStarts))
          CaptureUpdate(rpc,ms,update,updateStarts);
      else if(rpc.Payload is EffectManagerStopContinuousParameters{EffectId:{} stopId}stop)
      { var key=(rpc.ActorNetGuid,rpc.ObjectNetGuid,stopId,stop.SourceId);
        // A stop whose key is no longer active is a repeat. It is reported only if an earlier stop
        // left the starts in stoppedEffects, otherwise it is dropped.
        bool reused=!activeEffects.Remove(key,out var value);
        if(reused&&!stoppedEffects.TryGetValue(key,out value))return;
        // The starts are kept, or rewritten on a repeat, so further stops with this key are also
        // reported as repeats.
        stoppedEffects[key]=value!;
        int stopOrdinal=effectIndex++;
        // Example: starts at ordinals 3 and 5 with the same path P, then a stop. The path is P,
        // Detail is the multiple-starts text, Arguments are {EffectStart/3:P, EffectStart/5:P},
        // StartRestriction is null, and Restriction is the stop ordinal. With one start, Detail
        // and Arguments are null and StartRestriction is that start's ordinal.
        Add(new("effectEnd",ms,ev.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,
          value!.All(start=>start.Path==value[0].Path)?value[0].Path:rpc.FunctionExportPath,Function:rpc.FunctionName,
          ObjectNetGuid:rpc.ObjectNetGuid,EffectId:stopId,SourceId:stop.SourceId,Detail:reused?"repeated-stop-callback":value.Count==1?null:"multiple-recorded-starts-no-unique-pair",
          Arguments:value.Count==1?null:value.ToDictionary(start=>"EffectStart/"+start.Index,start=>start.Path),Decoded:rpc.WasDecoded,
          PayloadBits:rpc.PayloadBits,ParsedBits:rpc.ParsedBits,Restriction:stopOrdinal,StartRestriction:value.Count==1?value[0].Index:null));
        // The literal rows use the first recorded start's path and share the stop ordinal as their
        // Restriction.
        CaptureStopLiterals(rpc,ms,stop,value[0].Path,stopOrdinal);}
    }

    /// <summary>
    /// An effect matches either by its container path directly, or by the container's net GUID
    /// resolved through previously observed exports.
    /// </summary>
    bool SelectedEffect(string path,uint? guid)
        =>SourceEffectAssetPaths.Selected(path,effectPaths,effectPrefixes)||
          (guid is{} value&&sourceAssets.Selected(value,effectPaths,effectPrefixes));

    /// <summary>
    /// Writes the start or one-shot row, then one row per replicated parameter, all tagged with the
    /// same ordinal in StartRestriction. It returns that ordinal so a continuous start can be
    /// recorded in activeEffects.
    /// </summary>
    int CaptureEffect<T>(Replay.Models.Events.RpcReceived rpc,int ms,EffectManagerPlayParameters<T> fx,string path,ulong? id,string? source) where T:EffectManagerPlayParameters<T>
    { int index=effectIndex++;
      Dictionary<string,string>? values=null;
      // When asset proof is on, the start row carries whatever names the asset map holds for the
      // container GUID.
      if(captureAssetProof&&fx.EffectContainer is{} container)
          values=sourceAssets.For(container.NetGuid);
      Add(new(id is null?"effectOneShot":"effectStart",ms,rpc.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,path,
        Function:rpc.FunctionName,ObjectNetGuid:rpc.ObjectNetGuid,PropertyPath:fx.AttachSocket,EffectId:id,
        SourceId:source,Decoded:rpc.WasDecoded,PayloadBits:rpc.PayloadBits,ParsedBits:rpc.ParsedBits,
        Arguments:values,AttachComponent:fx.EffectContainer?.NetGuid,StartRestriction:index));
      if(fx.WaitOnReplicationActor is{} wait)
          Add(new("effectObject",ms,rpc.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,path,
            ObjectNetGuid:rpc.ObjectNetGuid,EffectId:id,AttachComponent:wait.NetGuid,SourceId:source,
            PropertyPath:"WaitOnReplicationActor",
            Arguments:wait.Path is null?null:new(){["WaitOnReplicationActor"]=wait.Path},StartRestriction:index));
      foreach(var value in fx.ObjectValues)
        if(value.Name?.TagName is{} name&&value.Value is{} reference)
            Add(new("effectObject",ms,rpc.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,path,
              ObjectNetGuid:rpc.ObjectNetGuid,EffectId:id,AttachComponent:reference.NetGuid,
              PropertyPath:name,SourceId:source,Arguments:reference.Path is null?null:new(){[name]=reference.Path},
              StartRestriction:index));
      // Non-finite floats, and vectors with any non-finite component, are skipped rather than
      // stored.
      foreach(var value in fx.FloatValues)
        if(value.Name?.TagName is{} name&&value.Value is{} number&&float.IsFinite(number))
            Add(new("effectFloat",ms,rpc.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,path,ObjectNetGuid:rpc.ObjectNetGuid,
              EffectId:id,PropertyPath:name,FloatValue:number,SourceId:source,StartRestriction:index));
      foreach(var value in fx.FunctionVectorValues??[])
        if(value.Name?.TagName is{} name&&value.Value is{} v&&double.IsFinite(v.X)&&double.IsFinite(v.Y)&&double.IsFinite(v.Z))
            Add(new("effectVector",ms,rpc.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,path,Vector:[v.X,v.Y,v.Z],
              PropertyPath:name,ObjectNetGuid:rpc.ObjectNetGuid,EffectId:id,SourceId:source,StartRestriction:index));
      CapturePlayLiterals(rpc,ms,fx,path,id,source,index);
      return index;}

    /// <summary>
    /// Rows go to the sampler, which calls Store for the rows it passes on.
    /// </summary>
    void Add(Observation row)
    { (sampledMovement??=new(movementSamplingMs,Store)).Observe(row); }

    void Store(Observation row)
    {
        // Exceeding the limit aborts the read with an exception instead of truncating, so partial
        // output is never mistaken for complete output. The default limit is 65536 rows.
        if(rows.Count>=rowLimit)throw new InvalidDataException("Source motion budget exceeded.");
        rows.Add(row);
    }

    /// <summary>
    /// Lets the sampler emit any rows it is still holding. Nothing happens if no row was ever
    /// added.
    /// </summary>
    internal void Complete()
    {
        sampledMovement?.Complete();
    }

    /// <summary>
    /// Adds rows only for fields the descriptor reports as decoded, so an absent field is never
    /// confused with a default value.
    /// </summary>
    void CapturePlayLiterals<T>(Replay.Models.Events.RpcReceived rpc,int ms,EffectManagerPlayParameters<T> fx,string path,ulong? id,string? source,int index) where T:EffectManagerPlayParameters<T>
    {
        if(fx.HasDecoded("ClientControllerThatTriggered")
            &&fx.ClientControllerThatTriggered is{} controller)
            Capture(new("effectObject",ms,rpc.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,path,
              ObjectNetGuid:rpc.ObjectNetGuid,EffectId:id,AttachComponent:controller.NetGuid,SourceId:source,
              PropertyPath:"ClientControllerThatTriggered",
              Arguments:controller.Path is null?null:new(){["ClientControllerThatTriggered"]=controller.Path},
              StartRestriction:index));
        foreach(string name in new[]{"Translation","Scale3D"})
            if(DecodedSourceFields.TryValue(fx,name,out object? vector)&&vector is FVector v&&
                double.IsFinite(v.X)&&double.IsFinite(v.Y)&&double.IsFinite(v.Z))
                Capture(new("effectVector",ms,rpc.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,path,
                  Vector:[v.X,v.Y,v.Z],PropertyPath:name,ObjectNetGuid:rpc.ObjectNetGuid,EffectId:id,
                  Detail:"literal-effect-parameter-not-world-geometry",SourceId:source,StartRestriction:index));
        if(fx.HasDecoded("StartMovementTime")&&fx.StartMovementTime is{} movement&&float.IsFinite(movement))
            Capture(new("effectFloat",ms,rpc.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,path,
              ObjectNetGuid:rpc.ObjectNetGuid,EffectId:id,FloatValue:movement,SourceId:source,
              PropertyPath:"StartMovementTime",StartRestriction:index));

        // Copies the RPC's decode status and bit counts onto each row, so callers building rows
        // need not repeat them.
        void Capture(Observation row)
            => Add(row with{Decoded=rpc.WasDecoded,PayloadBits=rpc.PayloadBits,ParsedBits=rpc.ParsedBits});
    }

    /// <summary>
    /// Each row takes the stop ordinal as Restriction, which links it to the effectEnd row emitted
    /// just before.
    /// </summary>
    void CaptureStopLiterals(Replay.Models.Events.RpcReceived rpc,int ms,EffectManagerStopContinuousParameters stop,string path,int index)
    {
        // Yields the stop descriptor's decoded boolean fields, each as a separate flag row.
        foreach((string name,bool value)in DecodedSourceFields.Flags(stop,[]))
            Add(new("effectStopFlag",ms,rpc.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,path,
              ObjectNetGuid:rpc.ObjectNetGuid,EffectId:stop.EffectId,SourceId:stop.SourceId,PropertyPath:name,
              ValuePresent:value,Decoded:rpc.WasDecoded,PayloadBits:rpc.PayloadBits,ParsedBits:rpc.ParsedBits,
              Restriction:index));
        // The stop type is stored as a double literal, not a float, because it is an integer
        // field.
        if(stop.HasDecoded("StopEffectType")&&stop.StopEffectType is{} effectType)
            Add(new("effectStopInteger",ms,rpc.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,path,
              ObjectNetGuid:rpc.ObjectNetGuid,EffectId:stop.EffectId,PropertyPath:"StopEffectType",
              LiteralDouble:effectType,SourceId:stop.SourceId,Decoded:rpc.WasDecoded,PayloadBits:rpc.PayloadBits,
              ParsedBits:rpc.ParsedBits,Restriction:index));
        if(stop.HasDecoded("StopMovementTime")&&stop.StopMovementTime is{} movement&&float.IsFinite(movement))
            Add(new("effectStopFloat",ms,rpc.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,path,
              ObjectNetGuid:rpc.ObjectNetGuid,EffectId:stop.EffectId,FloatValue:movement,SourceId:stop.SourceId,
              PropertyPath:"StopMovementTime",Decoded:rpc.WasDecoded,PayloadBits:rpc.PayloadBits,
              ParsedBits:rpc.ParsedBits,Restriction:index));
    }

    /// <summary>
    /// The update takes its own ordinal from the shared counter and stores it in StartRestriction.
    /// Its rows are not linked to a specific start's ordinal.
    /// </summary>
    void CaptureUpdate(Replay.Models.Events.RpcReceived rpc,int ms,EffectManagerUpdateContinuousParameters update,List<(string Path,int Index)> starts)
    {
        int index=effectIndex++;
        // Same path rule as stops: the shared asset path if all starts agree, otherwise the RPC's
        // function export path.
        string path=starts.All(start=>start.Path==starts[0].Path)?starts[0].Path:rpc.FunctionExportPath;
        Capture(new("effectUpdate",ms,rpc.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,path,Function:rpc.FunctionName,
            ObjectNetGuid:rpc.ObjectNetGuid,EffectId:update.EffectId,SourceId:update.SourceId,
            Detail:starts.Count==1?"recorded-active-effect-key":"multiple-recorded-starts-no-unique-pair",StartRestriction:index));
        // WaitOnReplicationActor is reported only when decoded and non-null. Named object values
        // are reported whenever both name and value are present.
        if(update.HasDecoded("WaitOnReplicationActor")&&update.WaitOnReplicationActor is{} wait)
            CaptureObject("WaitOnReplicationActor",wait);
        foreach(EffectManagerObjectValue value in update.ObjectValues)
            if(value.Name?.TagName is{} name&&value.Value is{} reference)
                CaptureObject(name,reference);
        foreach(EffectManagerFloatValue value in update.FloatValues)
            if(value.Name?.TagName is{} name&&value.Value is{} number&&float.IsFinite(number))
                Capture(new("effectUpdateFloat",ms,rpc.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,path,
                  ObjectNetGuid:rpc.ObjectNetGuid,EffectId:update.EffectId,FloatValue:number,SourceId:update.SourceId,
                  PropertyPath:name,StartRestriction:index));
        foreach(EffectManagerUpdateVectorValue value in update.UpdateVectorValues??[])
          if(value.Name?.TagName is{} name&&value.Value is{} v&&double.IsFinite(v.X)&&double.IsFinite(v.Y)&&double.IsFinite(v.Z))
              Capture(new("effectUpdateVector",ms,rpc.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,path,
                Vector:[v.X,v.Y,v.Z],ObjectNetGuid:rpc.ObjectNetGuid,EffectId:update.EffectId,PropertyPath:name,
                SourceId:update.SourceId,StartRestriction:index));
        void Capture(Observation row)
            => Add(row with{Decoded=rpc.WasDecoded,PayloadBits=rpc.PayloadBits,ParsedBits=rpc.ParsedBits});
        void CaptureObject(string name,NetObjectReference reference)
            => Capture(new("effectUpdateObject",ms,rpc.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,path,
                ObjectNetGuid:rpc.ObjectNetGuid,EffectId:update.EffectId,AttachComponent:reference.NetGuid,SourceId:update.SourceId,
                PropertyPath:name,Arguments:reference.Path is null?null:new(){[name]=reference.Path},StartRestriction:index));
    }
}
