namespace Replay.Models.Unreal;

public readonly record struct FVector(double X, double Y, double Z);

public readonly record struct FQuat(double X, double Y, double Z, double W);

/// <summary>Rotation in degrees.</summary>
public readonly record struct FRotator(float Pitch, float Yaw, float Roll);

/// <summary>An actor's replicated location and rotation.</summary>
public readonly record struct FRepMovement(FVector Location, FRotator Rotation);

public readonly record struct FGameplayTag(uint TagIndex, string TagName);

/// <summary>How a replicated rotator is quantized on the wire.</summary>
public enum ERotatorQuantization
{
    ShortComponents,
    ByteComponents,
    Exact,
}
