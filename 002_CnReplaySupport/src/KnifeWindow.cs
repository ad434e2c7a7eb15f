/*
 * Reads a replay stream through the selected-window prefix reader and turns Kayo knife activity
 * into observation rows. Read builds a descriptor catalog with a stop binding for the blade and
 * RPC decoders for the pulse, then passes this instance both as the event sink and as the owner of
 * the row list. Emit drops events outside the windows, gives the motion capture the first chance
 * at each event, and then sorts RPCs into knife RPC rows, suppression start and end pairs, and
 * one-shot effect rows. Every row goes through Add, which checks the windows again and enforces a
 * row budget.
 */
using System.Text.Json;
using Replay.Models;
using Replay.Encoding;
using Replay.Models.Descriptors;
using Replay.Models.Events;
using Replay.Models.Packets;
using Replay.Valorant;
using Replay.Valorant.Descriptors;
using Replay.Valorant.Events;
using Replay.Valorant.Flashes.Descriptors;

/// <summary>Selected-window Kayo knife probe with a narrow local reader profile.</summary>
internal sealed class KnifeWindow : IReplayEventSink
{
    /// <summary>
    /// Each window is half-open: it includes StartMs and excludes EndMs.
    /// </summary>
    private readonly ReadWindow[] windows;
    public const string Blade = "/Game/Characters/Grenadier/S0/Ability_E/Projectile_Grenadier_E_SuppressionBlade.Projectile_Grenadier_E_SuppressionBlade_C";
    public const string Pulse = "/Game/Characters/Grenadier/S0/Ability_E/Gameobject_Grenadier_E_SuppressionPulse.Gameobject_Grenadier_E_SuppressionPulse_C";
    private SourceMotionCapture? capture;
    /// <summary>
    /// The capture is built on first use. It is given Add as its callback, so motion rows pass the
    /// same window filter and budget as every other row.
    /// </summary>
    private SourceMotionCapture Motion => capture ??= new([
        new SourceMotionBinding(Blade,"flight",3),
        new SourceMotionBinding(Pulse,"anchored")
    ], Add, "knifeRpc", false, false);
    /// <summary>
    /// Maps an actor net GUID to the channel and path that the motion capture tracks. Emit uses it
    /// to recognise knife actors.
    /// </summary>
    private IReadOnlyDictionary<uint,(uint Channel,string Path)> objects=>Motion.Actors;
    /// <summary>
    /// Keyed by actor, object, effect ID and source ID, so a stop closes a start only when all four
    /// values match.
    /// </summary>
    private readonly HashSet<(uint Actor, uint Object, ulong Effect, string Source)> active = [];
    private readonly List<Observation> rows = [];
    public KnifeWindow(ReadWindow[] windows) => this.windows = windows;
    internal IReadOnlyList<Observation> Observations => rows;
    public static int Read(Stream input, ReadWindow[] windows, string sample, string revision, string branch, bool remaining = false)
    {
        var capture = new KnifeWindow(windows);
        var catalog = ValorantDescriptors.CreateCatalog();
        SourceMotionCapture.ConfigureStops(catalog,[new SourceMotionBinding(Blade,"flight",3)]);
        // Handles 0 and 1 bind the pulse RPC names that Emit matches to their parameter decoders.
        catalog.Add(new ClassNetCacheDescriptor(Pulse + "_ClassNetCache",[
            new RpcDescriptor{Name="Expand Sphere",FunctionExportPath=Pulse + ":Expand Sphere",Handle=0,Categories=ExportCategory.Function,ParameterDescriptor=new KnifeExpandParameters()},
            new RpcDescriptor{Name="Trigger HUD Notification",FunctionExportPath=Pulse + ":Trigger HUD Notification",Handle=1,Categories=ExportCategory.Function,ParameterDescriptor=new KnifeTargetsParameters()}
        ],FieldStreamGrammar.ClassNetCache));
        // The remaining flag chooses both the profile name and the numeric limit passed to the
        // reader: 3600000 when set, 240000 otherwise.
        return SelectedPrefixReader.Read(input,windows,sample,revision,branch,remaining?"vector-cn-kayo-knife-match-v1":"vector-cn-kayo-knife-v1",capture,capture.rows,
            ParseProfile.Default,catalog,remaining?3600000:240000,true,remaining);
    }
    private void Add(Observation row)
    {
        // For a window from 1000 to 2000, a row at 2000 is dropped.
        if(!windows.Any(w=>w.StartMs<=row.TimeMs&&row.TimeMs<w.EndMs))return;
        // The check runs before the insert, so the 8193rd row throws instead of being silently
        // truncated.
        if(rows.Count>=8192)throw new InvalidDataException("Selected knife observations exceed budget.");
        rows.Add(row);
    }
    public void Emit(ReplayEvent ev)
    {
        int ms=SelectedPrefixReader.Milliseconds(ev.TimeSeconds);
        // Events outside every window skip all processing, including motion handling.
        if(!windows.Any(w=>w.StartMs<=ms&&ms<w.EndMs))return;
        // If the motion capture consumes the event, no RPC classification follows.
        if(Motion.Handle(ev,ms))return;
        if(ev is RpcReceived r && objects.TryGetValue(r.ActorNetGuid,out var knife) && r.FunctionName is "MulticastStopProjectile"or"Expand Sphere"or"Trigger HUD Notification"){
            // Keys keep each target's original index and skip null or zero GUIDs, so the keys can
            // be sparse. For example, if target 1 is zero, the keys are target:0 and target:2.
            var targets=r.Payload is KnifeTargetsParameters q&&q.Targets is not null?q.Targets.Select((v,i)=>(V:v,I:i)).Where(x=>x.V.Character is {NetGuid:not 0}).ToDictionary(x=>$"target:{x.I}",x=>x.V.Character!.Value.NetGuid):null;
            Add(new("knifeRpc",ms,ev.PacketId,r.ActorNetGuid,r.ChannelIndex,knife.Path,null,r.FunctionName,null,r.PayloadBits,r.ParsedBits,r.WasDecoded,null,null,null,null,null,null,null,r.FunctionHandle,null,null,null,r.Payload is KnifeTargetsParameters d&&d.HasDecoded(nameof(KnifeTargetsParameters.Targets)),References:targets,ExpansionSeconds:r.Payload is KnifeExpandParameters e?e.Seconds:null));return;
        }
        if(ev is RpcReceived rpc && rpc.Payload is EffectManagerPlayContinuousParameters play && (play.EffectContainerPath?.EndsWith("FXC_Grenadier_Player_Suppressed_C",StringComparison.Ordinal)??false) && play.EffectId is {} effect)
        {
            active.Add((rpc.ActorNetGuid,rpc.ObjectNetGuid,effect,play.SourceId));
            // The duration comes from the float tagged FXC.Buff.Duration, or null if that float is
            // absent.
            Add(new("suppressedStart",ms,ev.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,play.EffectContainerPath,null,null,play.EffectContainer?.NetGuid,null,null,rpc.WasDecoded,rpc.ObjectNetGuid,effect,null,null,null,null,null,null,play.FloatValues.FirstOrDefault(v=>v.Name?.TagName=="FXC.Buff.Duration")?.Value,SourceId:play.SourceId));
            foreach(var o in play.ObjectValues)if(o.Name?.TagName is {} tag&&o.Value is {} value)Add(new("effectObject",ms,ev.PacketId,rpc.ActorNetGuid,rpc.ChannelIndex,play.EffectContainerPath,ObjectNetGuid:rpc.ObjectNetGuid,EffectId:effect,PropertyPath:tag,AttachComponent:value.NetGuid,SourceId:play.SourceId));
            return;
        }
        if(ev is RpcReceived st && st.Payload is EffectManagerStopContinuousParameters stop)
        {
            // A stop with no recorded matching start produces no row, but the event is still
            // consumed.
            if(stop.EffectId is {}stopEffect&&active.Remove((st.ActorNetGuid,st.ObjectNetGuid,stopEffect,stop.SourceId)))Add(new("suppressedEnd",ms,ev.PacketId,st.ActorNetGuid,st.ChannelIndex,"KayoSuppression",ObjectNetGuid:st.ObjectNetGuid,EffectId:stopEffect,Decoded:st.WasDecoded,SourceId:stop.SourceId));
            return;
        }
        if(ev is not RpcReceived one || one.Payload is not EffectManagerPlayOneShotParameters play2)return;
        if(!(play2.EffectContainerPath?.Contains("FXC_Grenadier_E_",StringComparison.Ordinal)??false))return;
        Add(new("oneShot",ms,ev.PacketId,one.ActorNetGuid,one.ChannelIndex,play2.EffectContainerPath,null,one.FunctionName,ObjectNetGuid:one.ObjectNetGuid,AttachComponent:play2.EffectContainer?.NetGuid,CausingActor:play2.WaitOnReplicationActor?.NetGuid,Decoded:one.WasDecoded));
        foreach(var o in play2.ObjectValues)if(o.Name?.TagName is {} tag&&o.Value is {} value)Add(new("effectObject",ms,ev.PacketId,one.ActorNetGuid,one.ChannelIndex,play2.EffectContainerPath,ObjectNetGuid:one.ObjectNetGuid,PropertyPath:tag,AttachComponent:value.NetGuid));
        // Float rows are written only for this exact container path, while the check above accepts
        // any path containing the prefix.
        if(play2.EffectContainerPath=="FXC_Grenadier_E_KnifeExplosion_C")foreach(var f in play2.FloatValues)if(f.Name?.TagName is {} tag&&f.Value is {} value)Add(new("effectFloat",ms,ev.PacketId,one.ActorNetGuid,one.ChannelIndex,play2.EffectContainerPath,null,null,null,null,null,one.WasDecoded,one.ObjectNetGuid,null,null,null,null,null,tag,null,null,null,null,null,null,null,null,null,null,value));
    }
}
