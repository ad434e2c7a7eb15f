namespace Replay.Models.Enums;

/// <summary>Why an actor channel was closed (Unreal's EChannelCloseReason).</summary>
public enum ChannelCloseReason
{
    Destroyed,
    Dormancy,
    LevelUnloaded,
    Relevancy,
    TearOff,
}
