/// <summary>
/// Holds fixed class-path strings for four abilities, each pairing an equipment class with the
/// objects it spawns, and gathers all eight into one array.
/// </summary>
internal static class CnHarborClasses
{
    /// <summary>
    /// Each path is a package path, a dot, then the object name with a _C suffix; both halves
    /// repeat the same name.
    /// </summary>
    public const string Ability4Equipment = "/Game/Characters/Mage/S0/Ability_4/Ability_Mage_4_SplashGrenade.Ability_Mage_4_SplashGrenade_C";
    public const string Ability4Field = "/Game/Characters/Mage/S0/Ability_4/GameObject_Mage_4_SplashGrenade.GameObject_Mage_4_SplashGrenade_C";
    public const string AbilityQEquipment = "/Game/Characters/Mage/S0/Ability_Q/Ability_Mage_Q_Wall.Ability_Mage_Q_Wall_C";
    public const string AbilityQManager = "/Game/Characters/Mage/S0/Ability_Q/GameObject_Mage_Q_WallManager.GameObject_Mage_Q_WallManager_C";
    /// <summary>
    /// Unlike the other three abilities, E has only its equipment path here.
    /// </summary>
    public const string AbilityEEquipment = "/Game/Characters/Mage/S0/Ability_E/Ability_Mage_E_WorldSmoke.Ability_Mage_E_WorldSmoke_C";
    public const string AbilityXEquipment = "/Game/Characters/Mage/S0/Ability_X/Ability_Mage_X_Wave.Ability_Mage_X_Wave_C";
    public const string AbilityXWave = "/Game/Characters/Mage/S0/Ability_X/GameObject_Mage_X_TidalWave.GameObject_Mage_X_TidalWave_C";
    public const string AbilityXChunk = "/Game/Characters/Mage/S0/Ability_X/GameObject_Mage_X_TidalWave_Chunk.GameObject_Mage_X_TidalWave_Chunk_C";

    /// <summary>
    /// Lists all eight constants above once each, in declaration order; readonly fixes the array
    /// reference, but its elements stay writable.
    /// </summary>
    internal static readonly string[] Unregistered =
    {
        Ability4Equipment,
        Ability4Field,
        AbilityQEquipment,
        AbilityQManager,
        AbilityEEquipment,
        AbilityXEquipment,
        AbilityXWave,
        AbilityXChunk,
    };
}
