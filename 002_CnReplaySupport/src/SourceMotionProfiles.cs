/*
 * Declares a fixed catalogue of asset classes, each named by its full object path, and pairs every
 * path with a motion kind string ("flight", "anchored", "pawn" or "equipment") through the
 * SourceMotionBinding constructor. Each entry can also carry lists of reference fields, flag
 * fields, vector fields, phase functions, parameter functions, effect names or effect prefixes.
 * Paths are public constants so one string can serve several entries and outside code, and entries
 * are gathered into per-kit static arrays. During type initialization, BuildCurrent copies a block
 * of inline entries, a few single additions and then every group array into the flat Current
 * array. Static field initializers run in textual order, so Current must stay declared after all
 * the arrays it reads.
 */
using System.Collections.Generic;

/// <summary>
/// Static holder with no instance state: every member is either a compile-time constant path or a
/// static readonly array filled once during type initialization. The readonly modifier only stops
/// the array reference from being replaced. Slots inside each array can still be assigned by any
/// code in the assembly, so readers share one set of array instances and a write made through one
/// reader is seen by all of them.
/// </summary>
internal static class SourceMotionProfiles
{
    /// <summary>
    /// Object paths here follow the form /Game/&lt;folders&gt;/&lt;Asset&gt;.&lt;Asset&gt;_C: the
    /// text before the dot is the package and the text after it repeats the asset name with _C
    /// appended. Nothing in this file normalizes case, trims the suffix or splits the path, so each
    /// constant is passed on as one exact string. A path that differs in a single character, the _C
    /// suffix included, is a different value.
    /// </summary>
    public const string NanoProjectile =
        "/Game/Characters/Killjoy/S0/Ability_4/Projectile_Killjoy_4_RemoteBees_MultiDetonate.Projectile_Killjoy_4_RemoteBees_MultiDetonate_C";

    /// <summary>
    /// Used only as the path of a bare "anchored" entry in DeployableProfiles, with no field or
    /// function lists. Its whole contribution is the exact class string, so a renamed or moved
    /// asset has to be mirrored here character for character.
    /// </summary>
    public const string NanoSwarm =
        "/Game/Characters/Killjoy/S0/Ability_4/GameObject_Killjoy_4_BeeSwarm_Damage.GameObject_Killjoy_4_BeeSwarm_Damage_C";

    /// <summary>
    /// Paired in DeployableProfiles with the "pawn" kind and the single flag field IsBurrowed; no
    /// other entry in this file lists that flag name.
    /// </summary>
    public const string Alarmbot =
        "/Game/Characters/Killjoy/S0/Ability_Q/Pawn_Killjoy_Q_StealthAlarmbot.Pawn_Killjoy_Q_StealthAlarmbot_C";

    /// <summary>
    /// Bound as a plain "pawn" entry with no field lists. The matching ability entry for the
    /// Ability_E folder, further down the same array, is one of the two in that group that list
    /// DeployedActor among their reference fields.
    /// </summary>
    public const string Turret =
        "/Game/Characters/Killjoy/S0/Ability_E/Pawn_Killjoy_E_Turret.Pawn_Killjoy_E_Turret_C";

    /// <summary>
    /// Lockdown and Shockwave live in the same Ability_X folder and appear only as plain "anchored"
    /// entries, so their paths differ in the asset name alone.
    /// </summary>
    public const string Lockdown =
        "/Game/Characters/Killjoy/S0/Ability_X/GameObject_Killjoy_X_Bomb.GameObject_Killjoy_X_Bomb_C";

    public const string Shockwave =
        "/Game/Characters/Killjoy/S0/Ability_X/GameObject_Killjoy_X_Shockwave.GameObject_Killjoy_X_Shockwave_C";

    /// <summary>
    /// Group copied last into Current. Its first entry carries all of the group's effect names:
    /// strings with the _4_, _Q_, _E_ and _X_ slot tags all hang off the NanoProjectile binding,
    /// while the Alarmbot, Turret and Lockdown entries list none. The equipment entries name
    /// CreatedByCharacter and AttachParent as reference fields, add DeployedActor only for the Q
    /// and E abilities, and all but the TurretAttack entry flag InPersistentData.
    /// </summary>
    public static readonly SourceMotionBinding[] DeployableProfiles =
    [
        new(
            NanoProjectile,
            "flight",
            StopHandle: null,
            EffectPaths:
            [
                "FXC_Killjoy_4_TrapArmed_C",
                "FXC_Killjoy_4_BeeSwarm_Disabled1_C",
                "FXC_Killjoy_4_ProjectileStop_C",
                "FXC_Killjoy_4_Explode_C",
                "/Game/Characters/Killjoy/S0/Ability_4/FXC_Killjoy_4_BeeDamage",
                "FXC_Killjoy_Q_AlarmBot_Deployed_C",
                "FXC_Killjoy_Q_AlarmBot_Burrow_C",
                "FXC_Killjoy_Q_StealthArmed_C",
                "FXC_Killjoy_Q_AlarmBot_Detect_C",
                "FXC_Killjoy_Q_AlarmBot_Jump_C",
                "FXC_Killjoy_Q_StealthRevealed_Enemy_C",
                "FXC_Killjoy_Q_StealthRevealed_Ally_C",
                "FXC_Killjoy_E_Turret_DeployAttached_C",
                "FXC_Killjoy_E_Turret_Searching_C",
                "FXC_Killjoy_E_Turret_Disabled_C",
                "FXC_Killjoy_E_Turret_Recall_C",
                "FXC_Killjoy_E_Turrert_VisionCone_C",
                "FXC_Killjoy_X_Bomb_Spawn_C",
                "FXC_Killjoy_X_Bomb_Active_C",
                "FXC_Killjoy_X_Bomb_Windup_C",
                "FXC_Killjoy_X_Bomb_Detonate_C",
                "FXC_Killjoy_X_DetainmentNotification_C"
            ],
            FlagFields: null,
            EffectPathProof: true,
            PhaseFunctions: ["ClientExplode"]),
        new(NanoSwarm, "anchored"),
        new(
            Alarmbot,
            "pawn",
            FlagFields: ["IsBurrowed"]),
        new(Turret, "pawn"),
        new(Lockdown, "anchored"),
        new(Shockwave, "anchored"),
        new(
            "/Game/Characters/Killjoy/S0/Ability_4/Ability_Killjoy_4_RemoteBees_MultiDetonate.Ability_Killjoy_4_RemoteBees_MultiDetonate_C",
            "equipment",
            ReferenceFields: ["CreatedByCharacter", "AttachParent"],
            FlagFields: ["InPersistentData"]),
        new(
            "/Game/Characters/Killjoy/S0/Ability_Q/Ability_Killjoy_Q_Alarmbot.Ability_Killjoy_Q_Alarmbot_C",
            "equipment",
            ReferenceFields: ["CreatedByCharacter", "AttachParent", "DeployedActor"],
            FlagFields: ["InPersistentData"]),
        new(
            "/Game/Characters/Killjoy/S0/Ability_E/Ability_Killjoy_E_Turret.Ability_Killjoy_E_Turret_C",
            "equipment",
            ReferenceFields: ["CreatedByCharacter", "AttachParent", "DeployedActor"],
            FlagFields: ["InPersistentData"]),
        new(
            "/Game/Characters/Killjoy/S0/Ability_X/Ability_Killjoy_X_Bomb.Ability_Killjoy_X_Bomb_C",
            "equipment",
            ReferenceFields: ["CreatedByCharacter", "AttachParent"],
            FlagFields: ["InPersistentData"]),
        new(
            "/Game/Characters/Killjoy/S0/Ability_E/Ability_Killjoy_E_TurretAttack.Ability_Killjoy_E_TurretAttack_C",
            "equipment",
            ReferenceFields: ["AttachParent"])
    ];

    /// <summary>
    /// Two-entry group: a "flight" projectile carrying one effect name with EffectPathProof set,
    /// followed by a bare "anchored" flash source from the same Ability_E folder. The projectile
    /// passes explicit nulls for StopHandle, FlagFields and VectorFields. Because these are named
    /// arguments, their names and not their positions decide which parameter each fills, so the
    /// order inside the call can change freely.
    /// </summary>
    public static readonly SourceMotionBinding[] FlashSourceProfiles =
    [
        new(
            "/Game/Characters/Guide/S0/Ability_E/Projectile_Guide_E_HawkFlash.Projectile_Guide_E_HawkFlash_C",
            "flight",
            StopHandle: null,
            EffectPaths: ["FXC_Guide_E_HawkFlash_Blinded_C"],
            FlagFields: null,
            VectorFields: null,
            EffectPathProof: true),
        new(
            "/Game/Characters/Guide/S0/Ability_E/GameObject_Guide_E_HawkFlash_FlashSource.GameObject_Guide_E_HawkFlash_FlashSource_C",
            "anchored")
    ];

    /// <summary>
    /// Only BuildCurrent uses this constant in this file. It adds it after the inline list as an
    /// "anchored" entry with the single effect name FXC_SmonkDeception_C and without setting
    /// EffectPathProof.
    /// </summary>
    public const string MeddleExplosion =
        "/Game/Characters/Smonk/S0/Ability_Q/DebuffKnife/DecayLauncher/GameObject_Smonk_Q_DecayExplosion.GameObject_Smonk_Q_DecayExplosion_C";

    /// <summary>
    /// Used in BuildCurrent as an "anchored" entry carrying eight effect names from the Ability_4
    /// slot. EffectPathProof is not set there, unlike most entries in this file that list effect
    /// names.
    /// </summary>
    public const string Tripwire =
        "/Game/Characters/Gumshoe/S0/Ability_4/GameObject_Gumshoe_4_TripWire.GameObject_Gumshoe_4_TripWire_C";

    /// <summary>
    /// Added in BuildCurrent as a plain "anchored" entry directly after Tripwire, from the same
    /// Ability_4 folder, with no effect names of its own.
    /// </summary>
    public const string SecondWire =
        "/Game/Characters/Gumshoe/S0/Ability_4/GameObject_Gumshoe_4_TripWire_SecondWire.GameObject_Gumshoe_4_TripWire_SecondWire_C";

    /// <summary>
    /// Used only by NearsightProfiles as a "flight" entry. The ability entry for the same Ability_Q
    /// folder is OmenParanoiaAbility in OmenProfiles, which names Projectile and WarningActor as
    /// reference fields.
    /// </summary>
    public const string Paranoia =
        "/Game/Characters/Wraith/S0/Ability_Q/Projectile_Wraith_Q_NearsightMissile.Projectile_Wraith_Q_NearsightMissile_C";

    /// <summary>
    /// ReynaProjectile and ReynaEye come from the same Ability_4 folder and form EyeProfiles: the
    /// projectile as "flight" with effect names, the source object as a bare "anchored" entry.
    /// </summary>
    public const string ReynaProjectile =
        "/Game/Characters/Vampire/S0/Ability_4/Projectile_Vampire_4_NearsightAoE.Projectile_Vampire_4_NearsightAoE_C";

    public const string ReynaEye =
        "/Game/Characters/Vampire/S0/Ability_4/GameObject_Vampire_4_NearsightAOE_Source.GameObject_Vampire_4_NearsightAOE_Source_C";

    /// <summary>
    /// Drone, Scout and DroneDart are used only in ControlledProfiles. Drone and DroneDart share
    /// the Ability_E/Drone folder, and Scout sits in a different folder tree.
    /// </summary>
    public const string Drone =
        "/Game/Characters/Hunter/S0/Ability_E/Drone/Pawn_Hunter_E_Drone.Pawn_Hunter_E_Drone_C";

    public const string Scout =
        "/Game/Characters/Guide/S0/Ability_Q/Pawn_Guide_Q_PossessableScout.Pawn_Guide_Q_PossessableScout_C";

    public const string DroneDart =
        "/Game/Characters/Hunter/S0/Ability_E/Drone/GameObject_Hunter_E_Drone_RevealDart.GameObject_Hunter_E_Drone_RevealDart_C";

    /// <summary>
    /// Both possessable pawns name PlayerState and Controller as reference fields, the same pair
    /// given to CashewSpider and GekkoThrashPawn, and carry their own effect names with
    /// EffectPathProof set. DroneDart is "anchored" with the single reference field Target. The
    /// removable tracking dart and the removable net added in BuildCurrent also use that field
    /// name.
    /// </summary>
    public static readonly SourceMotionBinding[] ControlledProfiles =
    [
        new(
            Drone,
            "pawn",
            ReferenceFields: ["PlayerState", "Controller"],
            EffectPaths:
            [
                "FXC_Hunter_E_DronePossessed_C",
                "FXC_Hunter_E_Drone_MissileCast_C"
            ],
            EffectPathProof: true),
        new(
            Scout,
            "pawn",
            ReferenceFields: ["PlayerState", "Controller"],
            EffectPaths:
            [
                "FXC_Guide_Q_PossessableScout_ScoutPossessed_C",
                "FXC_Guide_Q_PossessableScout_DashAttack_C",
                "FXC_Guide_Q_PossessableScout_LocalHitConfirm_C"
            ],
            EffectPathProof: true),
        new(
            DroneDart,
            "anchored",
            ReferenceFields: ["Target"])
    ];

    /// <summary>
    /// Only the heal ability entry carries effect data. It does so with EffectPrefixes, three name
    /// stems that each end at the slot letter and an underscore (Q, E, X), instead of a list of
    /// full effect names. It also writes explicit nulls for the other list parameters. The escape
    /// and frenzy abilities and the two heal pool variants, AutoActivate and High, are bare
    /// entries.
    /// </summary>
    public static readonly SourceMotionBinding[] StatusProfiles =
    [
        new(
            "/Game/Characters/Vampire/S0/Ability_Q/Ability_Vampire_Q_Heal.Ability_Vampire_Q_Heal_C",
            "equipment",
            ReferenceFields: null,
            EffectPaths: null,
            FlagFields: null,
            VectorFields: null,
            EffectPathProof: true,
            EffectPrefixes:
            [
                "FXC_Vampire_Q_",
                "FXC_Vampire_E_",
                "FXC_Vampire_X_"
            ]),
        new(
            "/Game/Characters/Vampire/S0/Ability_E/Ability_Vampire_E_Escape.Ability_Vampire_E_Escape_C",
            "equipment"),
        new(
            "/Game/Characters/Vampire/S0/Ability_X/Ability_Vampire_X_Frenzy.Ability_Vampire_X_Frenzy_C",
            "equipment"),
        new(
            "/Game/Characters/Vampire/S0/Ability_Q/GameObject_Vampire_Q_Heal_HealPool_AutoActivate.GameObject_Vampire_Q_Heal_HealPool_AutoActivate_C",
            "anchored"),
        new(
            "/Game/Characters/Vampire/S0/Ability_Q/GameObject_Vampire_Q_Heal_HealPool_High.GameObject_Vampire_Q_Heal_HealPool_High_C",
            "anchored")
    ];

    /// <summary>
    /// Each effect name here is listed twice: once plain and once with the Default__ prefix used
    /// for a class default object. Both spellings are kept as separate exact strings, so either
    /// form is present in the list.
    /// </summary>
    public static readonly SourceMotionBinding[] EyeProfiles =
    [
        new(
            ReynaProjectile,
            "flight",
            EffectPaths:
            [
                "FXC_Vampire_4_NearsightAOE_Nearsight_C",
                "Default__FXC_Vampire_4_NearsightAOE_Nearsight_C"
            ],
            EffectPathProof: true),
        new(ReynaEye, "anchored")
    ];

    /// <summary>
    /// One flight entry whose four effect strings are two effects, each written plain and with the
    /// Default__ prefix. For example, FXC_Wraith_Q_NearsightMissile_Nearsight_C is paired with
    /// Default__FXC_Wraith_Q_NearsightMissile_Nearsight_C.
    /// </summary>
    public static readonly SourceMotionBinding[] NearsightProfiles =
    [
        new(
            Paranoia,
            "flight",
            EffectPaths:
            [
                "FXC_Wraith_Q_NearsightMissile_Nearsight_C",
                "Default__FXC_Wraith_Q_NearsightMissile_Nearsight_C",
                "FXC_Wraith_Q_NearsightMissile_InProjectilePath_C",
                "Default__FXC_Wraith_Q_NearsightMissile_InProjectilePath_C"
            ],
            EffectPathProof: true)
    ];

    /// <summary>
    /// The sonar bolt object carries nineteen effect names spanning the Q, 4, E and X slots plus a
    /// drone-watching effect. Only FXC_Hunter_Q_RevealTarget_C also appears in its Default__
    /// spelling. The sonar ping and explosive bolt explosion objects that follow are bare
    /// "anchored" entries.
    /// </summary>
    public static readonly SourceMotionBinding[] ObjectProfiles =
    [
        new(
            "/Game/Characters/Hunter/S0/Ability_Q/GameObject_Hunter_Q_SonarBolt.GameObject_Hunter_Q_SonarBolt_C",
            "anchored",
            EffectPaths:
            [
                "FXC_Hunter_Q_RevealTarget_C",
                "Default__FXC_Hunter_Q_RevealTarget_C",
                "FXC_Hunter_Q_BoltCharge_C",
                "FXC_Hunter_4_BoltCharge_C",
                "FXC_Hunter_E_PossessingDrone_C",
                "FXC_Hunter_X_Ability_EquipUntilFire_Multi_C",
                "FXC_Hunter_X_Ability_FireInput_C",
                "FXC_Hunter_X_Ability_LaserChargeMulti_C",
                "FXC_Hunter_Q_SonarBoltFire_C",
                "FXC_Hunter_4_MolotovBoltFire_C",
                "FXC_Hunter_4_CancelCharge_C",
                "FXC_Hunter_E_Deploy_C",
                "FXC_Hunter_E_Unequip_C",
                "FXC_Hunter_X_Ability_LaserFireMulti_C",
                "FXC_Hunter_X_Ability_LaserFireMulti_Final_C",
                "FXC_Hunter_E_Dart_HitConfirm_HUD_Only_C",
                "FXC_Hunter_E_FullRevealTelegraph_C",
                "FXC_Hunter_E_RevealTarget_Aimed_C",
                "FXC_Hunter_Drone_BeingWatched_C"
            ],
            EffectPathProof: true),
        new("/Game/Characters/Hunter/S0/Ability_Q/GameObject_Hunter_Q_SonarPing.GameObject_Hunter_Q_SonarPing_C", "anchored"),
        new("/Game/Characters/Hunter/S0/Ability_4/GameObject_Hunter_4_ExplosiveBolt_Explosion.GameObject_Hunter_4_ExplosiveBolt_Explosion_C", "anchored")
    ];

    /// <summary>
    /// The Pandemic and Harbor constants are used only in SmokeProfiles. There most flight
    /// projectiles sit next to the anchored zone, manager, patch or field from the same ability
    /// folder. PandemicPitPatch has no projectile constant beside it.
    /// </summary>
    public const string PandemicSmokeGrenade =
        "/Game/Characters/Pandemic/S0/Ability_4/Projectile_Pandemic_4_SmokeGrenade.Projectile_Pandemic_4_SmokeGrenade_C";

    /// <summary>
    /// Listed in SmokeProfiles before its grenade, PandemicSmokeGrenade, so within that pair the
    /// anchored zone comes first.
    /// </summary>
    public const string PandemicSmokeZone =
        "/Game/Characters/Pandemic/S0/Ability_4/GameObject_Pandemic_4_SmokeZone.GameObject_Pandemic_4_SmokeZone_C";

    /// <summary>
    /// The "NoCollision" projectile for the smoke screen is a plain "flight" entry without the
    /// StopHandle value that the grenade and acid projectiles receive.
    /// </summary>
    public const string PandemicScreenProjectile =
        "/Game/Characters/Pandemic/S0/Ability_E/Projectile_Pandemic_E_SmokeScreen_NoCollision.Projectile_Pandemic_E_SmokeScreen_NoCollision_C";

    /// <summary>
    /// Its entry in SmokeProfiles is the only call in this file written with eleven positional
    /// arguments. WallActivated, false, CurrentFuelLevel and MulticastAddSmokeScreenPoint therefore
    /// reach their parameters purely by position. Reordering the SourceMotionBinding constructor's
    /// parameters would silently shift these values, whereas the named-argument entries elsewhere
    /// would keep theirs.
    /// </summary>
    public const string PandemicScreenManager =
        "/Game/Characters/Pandemic/S0/Ability_E/GameObject_Pandemic_E_SmokeScreenManager.GameObject_Pandemic_E_SmokeScreenManager_C";

    /// <summary>
    /// Given StopHandle: 3 in SmokeProfiles, the same number the Pandemic smoke grenade receives.
    /// </summary>
    public const string PandemicAcidProjectile =
        "/Game/Characters/Pandemic/S0/Ability_Q/Projectile_Pandemic_Q_AcidGrenade.Projectile_Pandemic_Q_AcidGrenade_C";

    /// <summary>
    /// Its entry in SmokeProfiles combines the flag field HasSuccessfullyHit with the phase
    /// function BeginFadeOut. BeginFadeOut is the same phase name given to the barbed, molotov,
    /// slow and mosh patches and to the net patch in BuildCurrent.
    /// </summary>
    public const string PandemicAcidPatch =
        "/Game/Characters/Pandemic/S0/Ability_Q/Patch_Pandemic_AcidMolotov_NewMolotov.Patch_Pandemic_AcidMolotov_NewMolotov_C";

    /// <summary>
    /// Bare "anchored" entry in SmokeProfiles with no phase list. The other Pandemic patch, the
    /// acid patch, does list BeginFadeOut.
    /// </summary>
    public const string PandemicPitPatch =
        "/Game/Characters/Pandemic/S0/Ability_X/Patch_Pandemic_X_Circular.Patch_Pandemic_X_Circular_C";

    /// <summary>
    /// The six Harbor projectile and field or manager constants are used as plain
    /// "flight"/"anchored" pairs in SmokeProfiles, each projectile written directly before its
    /// counterpart.
    /// </summary>
    public const string HarborCascadeProjectile =
        "/Game/Characters/Mage/S0/Ability_4/Projectile_Mage_4_SplashGrenade.Projectile_Mage_4_SplashGrenade_C";

    public const string HarborCascadeField =
        "/Game/Characters/Mage/S0/Ability_4/GameObject_Mage_4_SplashGrenade.GameObject_Mage_4_SplashGrenade_C";

    public const string HarborWallProjectile =
        "/Game/Characters/Mage/S0/Ability_Q/Projectile_Mage_Q_Wall.Projectile_Mage_Q_Wall_C";

    public const string HarborWallManager =
        "/Game/Characters/Mage/S0/Ability_Q/GameObject_Mage_Q_WallManager.GameObject_Mage_Q_WallManager_C";

    public const string HarborCoveProjectile =
        "/Game/Characters/Mage/S0/Ability_E/Projectile_Mage_E_WorldSmoke.Projectile_Mage_E_WorldSmoke_C";

    public const string HarborCoveField =
        "/Game/Characters/Mage/S0/Ability_E/GameObject_Mage_E_WorldSmoke.GameObject_Mage_E_WorldSmoke_C";

    /// <summary>
    /// Its entry lists MulticastStopWave under both PhaseFunctions and ParameterFunctions, so the
    /// same function name appears in two lists of one binding.
    /// </summary>
    public const string HarborReckoningWave =
        "/Game/Characters/Mage/S0/Ability_X/GameObject_Mage_X_TidalWave.GameObject_Mage_X_TidalWave_C";

    /// <summary>
    /// Its entry names three phase functions and repeats two of them, MulticastInitialize and
    /// MulticastWallStartLinger, as parameter functions. MulticastPlayFastOutro appears only as a
    /// phase.
    /// </summary>
    public const string HarborReckoningChunk =
        "/Game/Characters/Mage/S0/Ability_X/GameObject_Mage_X_TidalWave_Chunk.GameObject_Mage_X_TidalWave_Chunk_C";

    /// <summary>
    /// The entries up to PandemicSmokeZone are inline path-and-kind pairs: each smoke zone sits
    /// next to the projectile from the same folder, and the two Smonk smoke objects are anchored
    /// variants with no projectile listed. Within this group only the Pandemic grenade and acid
    /// projectiles receive StopHandle: 3. The later Pandemic and Harbor entries use the named
    /// constants above.
    /// </summary>
    public static readonly SourceMotionBinding[] SmokeProfiles =
    [
        new("/Game/Characters/Wraith/S0/Ability_4/Zone_Wraith_4_Smoke.Zone_Wraith_4_Smoke_C", "anchored"),
        new("/Game/Characters/Wraith/S0/Ability_4/Projectile_Wraith_4_Smoke.Projectile_Wraith_4_Smoke_C", "flight"),
        new("/Game/Characters/Wushu/S0/Ability_4/GameObject_Wushu_4_SmokeZone.GameObject_Wushu_4_SmokeZone_C", "anchored"),
        new("/Game/Characters/Wushu/S0/Ability_4/Projectile_Wushu_4_Smoke.Projectile_Wushu_4_Smoke_C", "flight"),
        new("/Game/Characters/Smonk/S0/Ability_E/MapTargetSmoke/GameObject_Smonk_NewSmoke.GameObject_Smonk_NewSmoke_C", "anchored"),
        new("/Game/Characters/Smonk/S0/Ability_E/MapTargetSmoke/GameObject_Smonk_NewSmoke_PDS.GameObject_Smonk_NewSmoke_PDS_C", "anchored"),
        new(PandemicSmokeZone, "anchored"),
        new(
            PandemicSmokeGrenade,
            "flight",
            StopHandle: 3),
        new(PandemicScreenProjectile, "flight"),
        new(
            PandemicScreenManager,
            "anchored",
            null,
            null,
            null,
            ["WallActivated"],
            false,
            null,
            null,
            ["CurrentFuelLevel"],
            ["MulticastAddSmokeScreenPoint"]),
        new(
            PandemicAcidProjectile,
            "flight",
            StopHandle: 3),
        new(
            PandemicAcidPatch,
            "anchored",
            FlagFields: ["HasSuccessfullyHit"],
            PhaseFunctions: ["BeginFadeOut"]),
        new(PandemicPitPatch, "anchored"),
        new(HarborCascadeProjectile, "flight"),
        new(HarborCascadeField, "anchored"),
        new(HarborWallProjectile, "flight"),
        new(HarborWallManager, "anchored"),
        new(HarborCoveProjectile, "flight"),
        new(HarborCoveField, "anchored"),
        new(
            HarborReckoningWave,
            "anchored",
            PhaseFunctions: ["MulticastStopWave"],
            ParameterFunctions: ["MulticastStopWave"]),
        new(
            HarborReckoningChunk,
            "anchored",
            PhaseFunctions: ["MulticastInitialize", "MulticastWallStartLinger", "MulticastPlayFastOutro"],
            ParameterFunctions: ["MulticastInitialize", "MulticastWallStartLinger"])
    ];

    /// <summary>
    /// The Cashew constants are used only in CashewProfiles and cover four slot folders. Each slot
    /// has an ability class alongside the pawn, projectile or object classes it owns.
    /// </summary>
    public const string CashewSpider =
        "/Game/Characters/Cashew/S0/Ability_4/Pawn_Cashew_4_Spider_LockOn.Pawn_Cashew_4_Spider_LockOn_C";

    /// <summary>
    /// Bare "anchored" entry listed directly after the spider pawn from the same Ability_4 folder.
    /// </summary>
    public const string CashewSonarPing =
        "/Game/Characters/Cashew/S0/Ability_4/GameObject_Cashew_4_SonarPing.GameObject_Cashew_4_SonarPing_C";

    /// <summary>
    /// Like most ability entries in CashewProfiles, this one carries the InPersistentData flag and
    /// the MulticastOnItemMovedToPersistentData phase function.
    /// </summary>
    public const string CashewSpiderAbility =
        "/Game/Characters/Cashew/S0/Ability_4/Ability_Cashew_4_Spider_LockOn.Ability_Cashew_4_Spider_LockOn_C";

    /// <summary>
    /// Flags InPersistentData but, unlike the other Cashew ability entries, lists no phase
    /// function.
    /// </summary>
    public const string CashewSelfDestructAbility =
        "/Game/Characters/Cashew/S0/Ability_4/Ability_Cashew_4_Spider_Abilities_SelfDestruct.Ability_Cashew_4_Spider_Abilities_SelfDestruct_C";

    /// <summary>
    /// The ShellShock constants form a chain in CashewProfiles. The projectile is a plain "flight"
    /// entry. The bounce projectile is also "flight" but names AttachParent and AttachComponent as
    /// reference fields. The grenade object that follows is a plain "anchored" entry.
    /// </summary>
    public const string CashewShellShockProjectile =
        "/Game/Characters/Cashew/S0/Ability_Q/Projectile_Cashew_Q_ShellShockGrenade.Projectile_Cashew_Q_ShellShockGrenade_C";

    public const string CashewShellShockBounce =
        "/Game/Characters/Cashew/S0/Ability_Q/Projectile_Cashew_Q_ShellShockGrenade_Bounce.Projectile_Cashew_Q_ShellShockGrenade_Bounce_C";

    public const string CashewShellShockObject =
        "/Game/Characters/Cashew/S0/Ability_Q/GameObject_Cashew_Q_ShellShockGrenade.GameObject_Cashew_Q_ShellShockGrenade_C";

    public const string CashewShellShockAbility =
        "/Game/Characters/Cashew/S0/Ability_Q/Ability_Cashew_Q_ShellShockGrenade.Ability_Cashew_Q_ShellShockGrenade_C";

    /// <summary>
    /// An AIPawn asset bound with the "pawn" kind. It carries one vector field,
    /// EndingStrikeLocation, and one phase function, BeginLanding, which shows the kind is chosen
    /// per entry rather than read from the asset name prefix.
    /// </summary>
    public const string CashewMissilePawn =
        "/Game/Characters/Cashew/S0/Ability_E/AIPawn_Cashew_E_SeekingTargetMissile.AIPawn_Cashew_E_SeekingTargetMissile_C";

    /// <summary>
    /// Anchored entry with three Multicast phase functions: two pre-windup starts and an
    /// explosion-complete call.
    /// </summary>
    public const string CashewMortar =
        "/Game/Characters/Cashew/S0/Ability_E/GameObject_Cashew_E_AirStrikeMortar.GameObject_Cashew_E_AirStrikeMortar_C";

    public const string CashewExplosion =
        "/Game/Characters/Cashew/S0/Ability_E/GameObject_Cashew_E_Explosion.GameObject_Cashew_E_Explosion_C";

    /// <summary>
    /// The two missile marker constants differ only in the _SecondRocket suffix, and both are bare
    /// "anchored" entries.
    /// </summary>
    public const string CashewMissileMarker =
        "/Game/Characters/Cashew/S0/Ability_E/GameObject_Cashew_E_MapMissileMarker.GameObject_Cashew_E_MapMissileMarker_C";

    public const string CashewMissileMarkerSecond =
        "/Game/Characters/Cashew/S0/Ability_E/GameObject_Cashew_E_MapMissileMarker_SecondRocket.GameObject_Cashew_E_MapMissileMarker_SecondRocket_C";

    /// <summary>
    /// Its reference field name "Seeking Missile Actor" contains spaces and is passed exactly as
    /// written. Nothing here rewrites such names to identifier form.
    /// </summary>
    public const string CashewAirstrikeAbility =
        "/Game/Characters/Cashew/S0/Ability_E/Ability_Cashew_E_Airstrike.Ability_Cashew_E_Airstrike_C";

    /// <summary>
    /// Its four phase function names, such as "Enable Minimap Tell", contain spaces and are kept
    /// verbatim, mixed with the camel-case TurnOnVisuals.
    /// </summary>
    public const string CashewSegment =
        "/Game/Characters/Cashew/S0/Ability_X/GameObject_Cashew_X_Segment.GameObject_Cashew_X_Segment_C";

    public const string CashewSegmentManager =
        "/Game/Characters/Cashew/S0/Ability_X/GameObject_Cashew_X_SegmentManager.GameObject_Cashew_X_SegmentManager_C";

    public const string CashewUltAirstrikeAbility =
        "/Game/Characters/Cashew/S0/Ability_X/Ability_Cashew_X_Airstrike.Ability_Cashew_X_Airstrike_C";

    /// <summary>
    /// Pawns in this group appear as "pawn" (the spider and the AIPawn missile), dropped or spawned
    /// objects as "anchored", thrown items as "flight" and abilities as "equipment". Apart from the
    /// self-destruct ability, every ability entry pairs InPersistentData with
    /// MulticastOnItemMovedToPersistentData.
    /// </summary>
    public static readonly SourceMotionBinding[] CashewProfiles =
    [
        new(
            CashewSpider,
            "pawn",
            ReferenceFields: ["PlayerState", "Controller"]),
        new(CashewSonarPing, "anchored"),
        new(
            CashewSpiderAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            CashewSelfDestructAbility,
            "equipment",
            FlagFields: ["InPersistentData"]),
        new(CashewShellShockProjectile, "flight"),
        new(
            CashewShellShockBounce,
            "flight",
            ReferenceFields: ["AttachParent", "AttachComponent"]),
        new(CashewShellShockObject, "anchored"),
        new(
            CashewShellShockAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            CashewMissilePawn,
            "pawn",
            VectorFields: ["EndingStrikeLocation"],
            PhaseFunctions: ["BeginLanding"]),
        new(
            CashewMortar,
            "anchored",
            PhaseFunctions:
            [
                "MulticastOnInitialPreWindupStart",
                "MulticastOnPreWindupStart",
                "MulticastExplosionComplete"
            ]),
        new(CashewExplosion, "anchored"),
        new(CashewMissileMarker, "anchored"),
        new(CashewMissileMarkerSecond, "anchored"),
        new(
            CashewAirstrikeAbility,
            "equipment",
            ReferenceFields: ["Seeking Missile Actor"],
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            CashewSegment,
            "anchored",
            PhaseFunctions:
            [
                "Enable Minimap Tell",
                "Finished Activations",
                "Reset Segment",
                "TurnOnVisuals"
            ]),
        new(CashewSegmentManager, "anchored"),
        new(
            CashewUltAirstrikeAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"])
    ];

    /// <summary>
    /// The Nox constants are used only in NoxProfiles, which orders them projectile, object and
    /// patch, then ability, for the barbed wire slot.
    /// </summary>
    public const string NoxBarbedAbility =
        "/Game/Characters/Nox/S0/Ability_4/Ability_Nox_BarbedWire.Ability_Nox_BarbedWire_C";

    public const string NoxBarbedObject =
        "/Game/Characters/Nox/S0/Ability_4/GameObject_Nox_BarbedWire.GameObject_Nox_BarbedWire_C";

    public const string NoxBarbedPatch =
        "/Game/Characters/Nox/S0/Ability_4/Patch_Nox_BarbedWire.Patch_Nox_BarbedWire_C";

    /// <summary>
    /// Bound as "flight" with the flag field Hidden. The reclaim orbs, the Rift markers and the
    /// arena cover also carry that flag, but among those only this entry is a projectile.
    /// </summary>
    public const string NoxBarbedProjectile =
        "/Game/Characters/Nox/S0/Ability_4/Projectile_Nox_BarbedWire.Projectile_Nox_BarbedWire_C";

    /// <summary>
    /// Its entry names FlashTrap as the one reference field and flags InPersistentData, with no
    /// phase function.
    /// </summary>
    public const string NoxFlashTrapAbility =
        "/Game/Characters/Nox/S0/Ability_E/Ability_Nox_FlashTrap.Ability_Nox_FlashTrap_C";

    public const string NoxFlashSource =
        "/Game/Characters/Nox/S0/Ability_E/GameObject_Nox_StealthingTrap_Flash_2.GameObject_Nox_StealthingTrap_Flash_2_C";

    /// <summary>
    /// Its entry lists OnRecalled as a parameter function. The barbed ability uses AuthOnRecalled
    /// instead, so the two recall calls are kept as different exact names.
    /// </summary>
    public const string NoxWallAbility =
        "/Game/Characters/Nox/S0/Ability_Q/Ability_Nox_Wall.Ability_Nox_Wall_C";

    /// <summary>
    /// Written with ParameterFunctions before PhaseFunctions. Since both are named arguments, the
    /// order in the call has no effect on which list each value fills.
    /// </summary>
    public const string NoxWallTrap =
        "/Game/Characters/Nox/S0/Ability_Q/GameObject_Nox_WallTrap.GameObject_Nox_WallTrap_C";

    public const string NoxWall =
        "/Game/Characters/Nox/S0/Ability_Q/GameObject_Nox_Wall.GameObject_Nox_Wall_C";

    public const string NoxDisarmAbility =
        "/Game/Characters/Nox/S0/Ability_X/Ability_Nox_DisarmPulse.Ability_Nox_DisarmPulse_C";

    /// <summary>
    /// The asset name is spelled Gameobject with a lower-case o, and the string has to stay exactly
    /// so. KayoPulse and KayoUltPulse use the same spelling.
    /// </summary>
    public const string NoxDisarmPulse =
        "/Game/Characters/Nox/S0/Ability_X/Gameobject_Nox_DisarmPulse.Gameobject_Nox_DisarmPulse_C";

    /// <summary>
    /// The disarm ability is the only entry here that carries effect data, as the single prefix
    /// FXC_Nox_ with EffectPathProof set. The wall and flash source objects carry initialization
    /// calls under ParameterFunctions, and the barbed patch has the shared BeginFadeOut phase.
    /// </summary>
    public static readonly SourceMotionBinding[] NoxProfiles =
    [
        new(
            NoxBarbedProjectile,
            "flight",
            FlagFields: ["Hidden"]),
        new(NoxBarbedObject, "anchored"),
        new(
            NoxBarbedPatch,
            "anchored",
            PhaseFunctions: ["BeginFadeOut"]),
        new(
            NoxBarbedAbility,
            "equipment",
            ReferenceFields: ["CreatedByCharacter", "AttachParent"],
            FlagFields: ["InPersistentData"],
            ParameterFunctions: ["AuthOnRecalled"]),
        new(
            NoxWallTrap,
            "anchored",
            ParameterFunctions: ["MulticastInitializeTrapAnchors"],
            PhaseFunctions: ["MulticastStartTrapOutroEffects"]),
        new(
            NoxWall,
            "anchored",
            PhaseFunctions: ["MulticastEnableDynamicCollision"],
            ParameterFunctions: ["MulticastInitializeWall"]),
        new(
            NoxWallAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            ParameterFunctions: ["OnRecalled"]),
        new(
            NoxFlashSource,
            "anchored",
            ParameterFunctions: ["MulticastDeployTrap"]),
        new(
            NoxFlashTrapAbility,
            "equipment",
            ReferenceFields: ["FlashTrap"],
            FlagFields: ["InPersistentData"]),
        new(
            NoxDisarmAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            EffectPrefixes: ["FXC_Nox_"],
            EffectPathProof: true),
        new(NoxDisarmPulse, "anchored")
    ];

    /// <summary>
    /// The Seeker constants come from one Ability_X folder: a pawn, the ability that spawns it and
    /// an attack equippable.
    /// </summary>
    public const string SeekerPawn =
        "/Game/Characters/Guide/S0/Ability_X/Pawn_Guide_X_Pack.Pawn_Guide_X_Pack_C";

    public const string SeekerAbility =
        "/Game/Characters/Guide/S0/Ability_X/Ability_Guide_X_Pack.Ability_Guide_X_Pack_C";

    /// <summary>
    /// An Equippable asset bound as "equipment" with AttachParent as its only reference field, the
    /// same shape as the TurretAttack entry in DeployableProfiles.
    /// </summary>
    public const string SeekerAttack =
        "/Game/Characters/Guide/S0/Ability_X/Equippable_Guide_X_Pack_Attack.Equippable_Guide_X_Pack_Attack_C";

    /// <summary>
    /// The pawn entry carries no fields. The ability entry names CreatedByCharacter and
    /// AttachParent and follows the usual InPersistentData and MulticastOnItemMovedToPersistentData
    /// pairing.
    /// </summary>
    public static readonly SourceMotionBinding[] SeekerProfiles =
    [
        new(
            SeekerPawn,
            "pawn"),
        new(
            SeekerAbility,
            "equipment",
            ReferenceFields: ["CreatedByCharacter", "AttachParent"],
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            SeekerAttack,
            "equipment",
            ReferenceFields: ["AttachParent"])
    ];

    /// <summary>
    /// The Breach constants are used only in BreachProfiles. There each ability entry precedes the
    /// object, projectile or segment it produces.
    /// </summary>
    public const string BreachFusionAbility =
        "/Game/Characters/Breach/S0/Ability_4/Ability_Breach_4_FusionBlast.Ability_Breach_4_FusionBlast_C";

    public const string BreachFusionObject =
        "/Game/Characters/Breach/S0/Ability_4/GameObject_Breach_4_FusionBlast.GameObject_Breach_4_FusionBlast_C";

    public const string BreachFusionProjectile =
        "/Game/Characters/Breach/S0/Ability_4/Projectile_Breach_4_FusionBlast.Projectile_Breach_4_FusionBlast_C";

    public const string BreachFlashAbility =
        "/Game/Characters/Breach/S0/Ability_Q/Ability_Breach_Q_Flash.Ability_Breach_Q_Flash_C";

    public const string BreachFlashProjectile =
        "/Game/Characters/Breach/S0/Ability_Q/Projectile_Breach_Q_ThroughWalls_Flash.Projectile_Breach_Q_ThroughWalls_Flash_C";

    public const string BreachFissureAbility =
        "/Game/Characters/Breach/S0/Ability_E/Ability_Breach_E_Fissure.Ability_Breach_E_Fissure_C";

    /// <summary>
    /// Its entry is an "anchored" object that still flags InPersistentData, the only non-equipment
    /// entry here doing so. It also names CharacterLocation as a vector field, DetonateZone as a
    /// phase and SetSizeFromCharge as a parameter function. DetonateZone reappears on the sound
    /// sensor fissure in BuildCurrent.
    /// </summary>
    public const string BreachFissureSegment =
        "/Game/Characters/Breach/S0/Ability_E/GameObject_Breach_E_SweetSpotFissure.GameObject_Breach_E_SweetSpotFissure_C";

    public const string BreachShockwaveAbility =
        "/Game/Characters/Breach/S0/Ability_X/Ability_Breach_X_Shockwave.Ability_Breach_X_Shockwave_C";

    public const string BreachShockwavePulse =
        "/Game/Characters/Breach/S0/Ability_X/GameObject_Breach_X_Shockwave.GameObject_Breach_X_Shockwave_C";

    /// <summary>
    /// All four Breach ability entries carry the InPersistentData flag with the
    /// MulticastOnItemMovedToPersistentData phase. The fusion object, shockwave pulse and both
    /// projectiles are bare.
    /// </summary>
    public static readonly SourceMotionBinding[] BreachProfiles =
    [
        new(
            BreachFusionAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(BreachFusionObject, "anchored"),
        new(BreachFusionProjectile, "flight"),
        new(
            BreachFlashAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(BreachFlashProjectile, "flight"),
        new(
            BreachFissureAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            BreachFissureSegment,
            "anchored",
            VectorFields: ["CharacterLocation"],
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["DetonateZone"],
            ParameterFunctions: ["SetSizeFromCharge"]),
        new(
            BreachShockwaveAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(BreachShockwavePulse, "anchored")
    ];

    /// <summary>
    /// The Sarge constants sit in per-ability folders named after the ability rather than a slot
    /// letter. Each ability has the ability class plus the projectile, patch, object or manager it
    /// spawns.
    /// </summary>
    public const string SargeStimAbility =
        "/Game/Characters/Sarge/S0/Ability_SpeedStim/Ability_Sarge_E_SpeedStim.Ability_Sarge_E_SpeedStim_C";

    /// <summary>
    /// Its entry gives the anchored stim object the phase function OnActivateDropPod and no fields.
    /// </summary>
    public const string SargeStimObject =
        "/Game/Characters/Sarge/S0/Ability_SpeedStim/GameObject_Sarge_E_SpeedStim.GameObject_Sarge_E_SpeedStim_C";

    public const string SargeStimProjectile =
        "/Game/Characters/Sarge/S0/Ability_SpeedStim/Projectile_Sarge_E_SpeedStim.Projectile_Sarge_E_SpeedStim_C";

    public const string SargeMolotovAbility =
        "/Game/Characters/Sarge/S0/Ability_Molotov/Ability_Sarge_Q_Molotov_Production.Ability_Sarge_Q_Molotov_Production_C";

    /// <summary>
    /// Its entry carries the phase BeginFadeOut, the name shared by most patch entries in this
    /// file.
    /// </summary>
    public const string SargeMolotovPatch =
        "/Game/Characters/Sarge/S0/Ability_Molotov/Patch_Sarge_Q_Molotov_Production.Patch_Sarge_Q_Molotov_Production_C";

    public const string SargeMolotovProjectile =
        "/Game/Characters/Sarge/S0/Ability_Molotov/Projectile_Sarge_Q_Molotov_Production.Projectile_Sarge_Q_Molotov_Production_C";

    public const string SargeSmokeAbility =
        "/Game/Characters/Sarge/S0/Ability_MapTargetSmoke/Ability_Sarge_4_MapTargetSmoke_Production.Ability_Sarge_4_MapTargetSmoke_Production_C";

    /// <summary>
    /// The smoke manager and the smoke object are both bare "anchored" entries, listed manager
    /// first.
    /// </summary>
    public const string SargeSmokeManager =
        "/Game/Characters/Sarge/S0/Ability_MapTargetSmoke/GameObject_Sarge_4_SmokeManager_Production.GameObject_Sarge_4_SmokeManager_Production_C";

    public const string SargeSmoke =
        "/Game/Characters/Sarge/S0/Ability_MapTargetSmoke/GameObject_Sarge_4_Smoke_ProductionNEW.GameObject_Sarge_4_Smoke_ProductionNEW_C";

    public const string SargeOrbitalAbility =
        "/Game/Characters/Sarge/S0/Ability_OrbitalStrike/Ability_Sarge_X_OrbitalStrike.Ability_Sarge_X_OrbitalStrike_C";

    /// <summary>
    /// The orbital object names Position as its vector field and two phase functions, one for laser
    /// fade-out and one for laser fire.
    /// </summary>
    public const string SargeOrbitalObject =
        "/Game/Characters/Sarge/S0/Ability_OrbitalStrike/GameObject_Sarge_X_OrbitalStrike_Production.GameObject_Sarge_X_OrbitalStrike_Production_C";

    /// <summary>
    /// The same pattern as BreachProfiles: each ability entry pairs InPersistentData with
    /// MulticastOnItemMovedToPersistentData and sits directly before its projectile, object or
    /// patch.
    /// </summary>
    public static readonly SourceMotionBinding[] SargeProfiles =
    [
        new(
            SargeStimAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(SargeStimProjectile, "flight"),
        new(
            SargeStimObject,
            "anchored",
            PhaseFunctions: ["OnActivateDropPod"]),
        new(
            SargeMolotovAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(SargeMolotovProjectile, "flight"),
        new(
            SargeMolotovPatch,
            "anchored",
            PhaseFunctions: ["BeginFadeOut"]),
        new(
            SargeSmokeAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(SargeSmokeManager, "anchored"),
        new(SargeSmoke, "anchored"),
        new(
            SargeOrbitalAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            SargeOrbitalObject,
            "anchored",
            VectorFields: ["Position"],
            PhaseFunctions: ["BeginLaserFadeOut", "ReplicateLaserFire"])
    ];

    /// <summary>
    /// The Deadeye constants are used only in DeadeyeProfiles. The trap dart projectile and the
    /// trap object are not among them; they are added separately in BuildCurrent.
    /// </summary>
    public const string ChamberTrapAbility =
        "/Game/Characters/Deadeye/S0/Ability_4/Ability_Deadeye_4_Trap.Ability_Deadeye_4_Trap_C";

    /// <summary>
    /// Bound as "anchored" with phase BeginFadeOut. The path sits in the Ability_4 folder although
    /// the asset name contains _E_, and it is kept exactly as written.
    /// </summary>
    public const string ChamberPatch =
        "/Game/Characters/Deadeye/S0/Ability_4/Patch_Deadeye_E_Slow_Large.Patch_Deadeye_E_Slow_Large_C";

    public const string ChamberPistolAbility =
        "/Game/Characters/Deadeye/S0/Ability_Q/Ability_Deadeye_Q_Pistol.Ability_Deadeye_Q_Pistol_C";

    /// <summary>
    /// Gun assets here are bound as "equipment" with no field lists, as is the Giantslayer gun
    /// further down.
    /// </summary>
    public const string ChamberPistolGun =
        "/Game/Characters/Deadeye/S0/Ability_Q/Gun/Gun_Deadeye_Q_Pistol.Gun_Deadeye_Q_Pistol_C";

    /// <summary>
    /// The tether ability entry is the only one in DeadeyeProfiles with effect names. Its fourteen
    /// strings span the Q, E, X and 4 slots plus pistol and sniper zoom effects, and it has its own
    /// phase MulticastRecallTeleport.
    /// </summary>
    public const string ChamberTetherAbility =
        "/Game/Characters/Deadeye/S0/Ability_E/Ability_Deadeye_E_Teleporter_Tethers.Ability_Deadeye_E_Teleporter_Tethers_C";

    /// <summary>
    /// The anchored tether object has one phase function, TeleporterUsed.
    /// </summary>
    public const string ChamberTether =
        "/Game/Characters/Deadeye/S0/Ability_E/GameObject_Deadeye_E_Teleporter_Tether.GameObject_Deadeye_E_Teleporter_Tether_C";

    public const string ChamberGiantslayerAbility =
        "/Game/Characters/Deadeye/S0/Ability_X/Ability_Deadeye_X_Giantslayer_Prototype_DanPrototype.Ability_Deadeye_X_Giantslayer_Prototype_DanPrototype_C";

    public const string ChamberGiantslayerGun =
        "/Game/Characters/Deadeye/S0/Ability_X/Gun_Giantslayer/Gun_Deadeye_X_Giantslayer_Prototype_FireRatePrototype.Gun_Deadeye_X_Giantslayer_Prototype_FireRatePrototype_C";

    /// <summary>
    /// Unlike most ability groups, none of the Deadeye ability entries lists
    /// MulticastOnItemMovedToPersistentData. Trap, pistol and Giantslayer flag InPersistentData
    /// only, and the tether adds its recall phase.
    /// </summary>
    public static readonly SourceMotionBinding[] DeadeyeProfiles =
    [
        new(
            ChamberTrapAbility,
            "equipment",
            FlagFields: ["InPersistentData"]),
        new(
            ChamberPatch,
            "anchored",
            PhaseFunctions: ["BeginFadeOut"]),
        new(
            ChamberPistolAbility,
            "equipment",
            FlagFields: ["InPersistentData"]),
        new(ChamberPistolGun, "equipment"),
        new(
            ChamberTetherAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastRecallTeleport"],
            EffectPaths:
            [
                "FXC_Deadeye_Q_TeleportCharged_WorldPostProcessWithOutlines_C",
                "FXC_Deadeye_E_Teleport_Depart_C",
                "FXC_Deadeye_X_GiantSlayer_UltActive_C",
                "FXC_Deadeye_4_PlaceTrap_C",
                "FXC_Deadeye_4_RecallingTrap_C",
                "FXC_DeadEye_4_Trap_EnemyDetected_C",
                "FXC_Deadeye_4_Trap_DestroyedWarning_C",
                "FXC_Deadeye_E_Anchor_Cast_C",
                "FXC_Deadeye_E_Teleport_Arrive_C",
                "FXC_Deadeye_E_RecallingTeleporter_C",
                "FXC_Deadeye_E_Teleporter_DestroyedWarning_C",
                "FXC_Deadeye_E_Teleport_OutOfRange_C",
                "FXC_Deadeye_Pistol_CycleZoom_C",
                "FXC_Deadeye_Sniper_CycleZoom_C"
            ],
            EffectPathProof: true),
        new(
            ChamberTether,
            "anchored",
            PhaseFunctions: ["TeleporterUsed"]),
        new(
            ChamberGiantslayerAbility,
            "equipment",
            FlagFields: ["InPersistentData"]),
        new(ChamberGiantslayerGun, "equipment")
    ];

    /// <summary>
    /// The Cypher constants cover the ability classes and the interrogation hat object. The Gumshoe
    /// tripwire, cage, camera and dart objects are entries written directly in BuildCurrent.
    /// </summary>
    public const string CypherTripAbility =
        "/Game/Characters/Gumshoe/S0/Ability_4/Ability_Gumshoe_4_TripWire.Ability_Gumshoe_4_TripWire_C";

    public const string CypherCageAbility =
        "/Game/Characters/Gumshoe/S0/Ability_Q/Ability_Gumshoe_Q_CageTrap.Ability_Gumshoe_Q_CageTrap_C";

    public const string CypherCameraAbility =
        "/Game/Characters/Gumshoe/S0/Ability_E/Ability_Gumshoe_E_Camera.Ability_Gumshoe_E_Camera_C";

    /// <summary>
    /// The unpossess ability is a bare "equipment" entry with no InPersistentData flag, unlike the
    /// camera ability before it.
    /// </summary>
    public const string CypherUnpossessAbility =
        "/Game/Characters/Gumshoe/S0/Ability_E/Ability_Gumshoe_E_UnpossessCamera.Ability_Gumshoe_E_UnpossessCamera_C";

    /// <summary>
    /// The neural ability carries eight effect names with EffectPathProof set. Several of them
    /// carry Reping or Prototype in the name and are kept as exact strings.
    /// </summary>
    public const string CypherNeuralAbility =
        "/Game/Characters/Gumshoe/S0/Ability_X/Ability_Gumshoe_X_InterrogateV2.Ability_Gumshoe_X_InterrogateV2_C";

    public const string CypherNeuralHat =
        "/Game/Characters/Gumshoe/S0/Ability_X/GameObject_Gumshoe_X_InterrogateHat.GameObject_Gumshoe_X_InterrogateHat_C";

    /// <summary>
    /// Trip, cage and camera abilities flag InPersistentData with no phase function. The neural
    /// ability adds its effect list, and the hat object is a bare "anchored" entry.
    /// </summary>
    public static readonly SourceMotionBinding[] CypherProfiles =
    [
        new(
            CypherTripAbility,
            "equipment",
            FlagFields: ["InPersistentData"]),
        new(
            CypherCageAbility,
            "equipment",
            FlagFields: ["InPersistentData"]),
        new(
            CypherCameraAbility,
            "equipment",
            FlagFields: ["InPersistentData"]),
        new(CypherUnpossessAbility, "equipment"),
        new(
            CypherNeuralAbility,
            "equipment",
            EffectPaths:
            [
                "FXC_Gumshoe_X_InterrogateTimer_C",
                "FXC_Gumshoe_X_Cast_C",
                "FXC_Gumshoe_X_HatScale_C",
                "FXC_Gumshoe_X_InterrogateTimer_Reping_C",
                "FXC_Gumshoe_X_EnemiesRevealed_C",
                "FXC_Gumshoe_X_EnemiesRevealed_2nd_Ping_C",
                "FXC_Gumshoe_X_RevealLocation_Prototype_Reping_C",
                "FXC_Gumshoe_X_Telegraph_Timer_Prototype_Reping_C"
            ],
            FlagFields: ["InPersistentData"],
            EffectPathProof: true),
        new(CypherNeuralHat, "anchored")
    ];

    /// <summary>
    /// The Fade constants come from the BountyHunter folder tree and are used only in FadeProfiles,
    /// which lists each ability before the objects it produces.
    /// </summary>
    public const string FadeWolfAbility =
        "/Game/Characters/BountyHunter/S0/Ability_4/Ability_BountyHunter_4_WolfHoundBendable.Ability_BountyHunter_4_WolfHoundBendable_C";

    public const string FadeTetherAbility =
        "/Game/Characters/BountyHunter/S0/Ability_Q/Ability_Q_BountyHunter_TetherDivebomb.Ability_Q_BountyHunter_TetherDivebomb_C";

    public const string FadeTetherProjectile =
        "/Game/Characters/BountyHunter/S0/Ability_Q/Projectile_Q_BountyHunter_TetherGrenade_SphereExpansion.Projectile_Q_BountyHunter_TetherGrenade_SphereExpansion_C";

    public const string FadeTetherSphere =
        "/Game/Characters/BountyHunter/S0/Ability_Q/GameObject_Q_BountyHunter_Tether_SphereExpansion.GameObject_Q_BountyHunter_Tether_SphereExpansion_C";

    public const string FadeHauntAbility =
        "/Game/Characters/BountyHunter/S0/Ability_E/Ability_E_BountyHunter_ReconDivebomb.Ability_E_BountyHunter_ReconDivebomb_C";

    public const string FadeHauntProjectile =
        "/Game/Characters/BountyHunter/S0/Ability_E/Projectile_E_BountyHunter_Divebomb.Projectile_E_BountyHunter_Divebomb_C";

    /// <summary>
    /// The haunt source object carries eight effect names spanning the E, Q and X slots plus a
    /// trail effect, so effects from other abilities are attached to this one anchored entry.
    /// </summary>
    public const string FadeHauntSource =
        "/Game/Characters/BountyHunter/S0/Ability_E/GameObject_BountyHunter_E_LoSReveal_Source_Reactivate.GameObject_BountyHunter_E_LoSReveal_Source_Reactivate_C";

    public const string FadeNightfallAbility =
        "/Game/Characters/BountyHunter/S0/Ability_X/Ability_BountyHunter_X_WaveForm.Ability_BountyHunter_X_WaveForm_C";

    public const string FadeNightfallWave =
        "/Game/Characters/BountyHunter/S0/Ability_X/GameObject_BountyHunter_X_WaveForm.GameObject_BountyHunter_X_WaveForm_C";

    /// <summary>
    /// The passive ability has the MulticastOnItemMovedToPersistentData phase but no
    /// InPersistentData flag. The other Fade ability entries carry both.
    /// </summary>
    public const string FadePassiveAbility =
        "/Game/Characters/BountyHunter/S0/Passive/Ability_BountyHunter_Passive.Ability_BountyHunter_Passive_C";

    /// <summary>
    /// The tether and haunt projectiles are "flight" entries and the tether sphere and nightfall
    /// wave are bare "anchored" entries. Only the haunt source carries effect names.
    /// </summary>
    public static readonly SourceMotionBinding[] FadeProfiles =
    [
        new(
            FadeWolfAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            FadeTetherAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(FadeTetherProjectile, "flight"),
        new(FadeTetherSphere, "anchored"),
        new(
            FadeHauntAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(FadeHauntProjectile, "flight"),
        new(
            FadeHauntSource,
            "anchored",
            EffectPaths:
            [
                "FXC_BountyHunter_E_LoSReveal_C",
                "FXC_BountyHunter_WhileTrailed_C",
                "FXC_BountyHunter_X_Deafen_C",
                "FXC_BountyHunter_Q_TetherVictimFeedback_C",
                "FXC_BountyHunter_Q_TetherChain_Grenade_C",
                "FXC_BountyHunter_X_Cast_C",
                "FXC_BountyHunter_X_HitConfirm_C",
                "FXC_BountyHunter_X_ApplyBuffVictim_C"
            ],
            EffectPathProof: true),
        new(
            FadeNightfallAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(FadeNightfallWave, "anchored"),
        new(
            FadePassiveAbility,
            "equipment",
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"])
    ];

    /// <summary>
    /// The Gekko constants come from the AggroBot folder tree. They include four ability classes,
    /// their pawns, projectiles and patch, and five reclaim orb objects from a shared ReclaimOrbs
    /// folder.
    /// </summary>
    public const string GekkoMoshAbility =
        "/Game/Characters/AggroBot/S0/Ability_4/Ability_Aggrobot_C_ExplodeyPatch.Ability_Aggrobot_C_ExplodeyPatch_C";

    /// <summary>
    /// Its entry lists two phases, "Do Explosion" (spaces kept) and the shared BeginFadeOut.
    /// </summary>
    public const string GekkoMoshPatch =
        "/Game/Characters/AggroBot/S0/Ability_4/Patch_Aggrobot_C_ExplodeyPatch.Patch_Aggrobot_C_ExplodeyPatch_C";

    public const string GekkoMoshProjectile =
        "/Game/Characters/AggroBot/S0/Ability_4/Projectile_Aggrobot_C_ExplodeyPatch.Projectile_Aggrobot_C_ExplodeyPatch_C";

    public const string GekkoWingmanAbility =
        "/Game/Characters/AggroBot/S0/Ability_Q/Ability_Q_Aggrobot_SeekerNade.Ability_Q_Aggrobot_SeekerNade_C";

    /// <summary>
    /// The wingman pawn is the only pawn in this group with both phase functions ("Activate Seek",
    /// "Bot Using Feedback") and parameter functions (HandleTargetSelected, Attack).
    /// </summary>
    public const string GekkoWingmanPawn =
        "/Game/Characters/AggroBot/S0/Ability_Q/Pawn_Aggrobot_SeekerNade.Pawn_Aggrobot_SeekerNade_C";

    public const string GekkoDizzyAbility =
        "/Game/Characters/AggroBot/S0/Ability_E/Ability_E_Aggrobot_DiscTurret.Ability_E_Aggrobot_DiscTurret_C";

    /// <summary>
    /// The wave projectile carries two effect prefixes, a fired-projectile phase and two parameter
    /// functions, one of them named "Destroyed Logic" with a space.
    /// </summary>
    public const string GekkoDizzyWave =
        "/Game/Characters/AggroBot/S0/Ability_E/Projectile_E_Aggrobot_DiscTurret_PowerWave.Projectile_E_Aggrobot_DiscTurret_PowerWave_C";

    public const string GekkoDizzyShot =
        "/Game/Characters/AggroBot/S0/Ability_E/Projectile_Aggrobot_Zamboni_Rocket.Projectile_Aggrobot_Zamboni_Rocket_C";

    public const string GekkoDizzyFall =
        "/Game/Characters/AggroBot/S0/Ability_E/Projectile_E_Aggrobot_OrbSpawner.Projectile_E_Aggrobot_OrbSpawner_C";

    /// <summary>
    /// The Thrash ability carries the prefix FXC_Aggrobot_, which is a leading stem of both
    /// prefixes on the wave projectile. For example, any string beginning FXC_Aggrobot_Reclaim also
    /// begins FXC_Aggrobot_, so the two entries' prefix sets overlap.
    /// </summary>
    public const string GekkoThrashAbility =
        "/Game/Characters/AggroBot/S0/Ability_X/Ability_Aggrobot_X_RollyExplosion.Ability_Aggrobot_X_RollyExplosion_C";

    public const string GekkoThrashPawnAbility =
        "/Game/Characters/AggroBot/S0/Ability_X/Ability_Pawn_Aggrobot_RollyExplodey.Ability_Pawn_Aggrobot_RollyExplodey_C";

    public const string GekkoThrashPawn =
        "/Game/Characters/AggroBot/S0/Ability_X/Pawn_Aggrobot_RollyPolly.Pawn_Aggrobot_RollyPolly_C";

    /// <summary>
    /// The reclaim orb entries all carry the Hidden flag. All but the planted wingman orb also list
    /// "Pause Expiration Timer" and "Start Shrinking" as phases.
    /// </summary>
    public const string GekkoOrbMosh =
        "/Game/Characters/AggroBot/S0/ReclaimOrbs/GameObject_Aggrobot_Reclaim_Orb_ExplodeyPatch.GameObject_Aggrobot_Reclaim_Orb_ExplodeyPatch_C";

    public const string GekkoOrbWingman =
        "/Game/Characters/AggroBot/S0/ReclaimOrbs/GameObject_Aggrobot_Reclaim_Orb_SeekerNade.GameObject_Aggrobot_Reclaim_Orb_SeekerNade_C";

    /// <summary>
    /// The planted variant of the wingman orb flags Hidden but lists no phase functions, unlike the
    /// other four orbs.
    /// </summary>
    public const string GekkoOrbWingmanPlanted =
        "/Game/Characters/AggroBot/S0/ReclaimOrbs/GameObject_Aggrobot_Reclaim_Orb_SeekerNadePlantSuccessful.GameObject_Aggrobot_Reclaim_Orb_SeekerNadePlantSuccessful_C";

    public const string GekkoOrbDizzy =
        "/Game/Characters/AggroBot/S0/ReclaimOrbs/GameObject_Aggrobot_Reclaim_Orb_Turret.GameObject_Aggrobot_Reclaim_Orb_Turret_C";

    public const string GekkoOrbThrash =
        "/Game/Characters/AggroBot/S0/ReclaimOrbs/GameObject_Aggrobot_X_Reclaim_Orb.GameObject_Aggrobot_X_Reclaim_Orb_C";

    /// <summary>
    /// Ability entries pair InPersistentData with MulticastOnItemMovedToPersistentData, except
    /// GekkoThrashPawnAbility, which has the flag only. The Thrash pawn uses the PlayerState and
    /// Controller reference pair, as the other controlled pawns in this file do.
    /// </summary>
    public static readonly SourceMotionBinding[] GekkoProfiles =
    [
        new(
            GekkoMoshAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(GekkoMoshProjectile, "flight"),
        new(
            GekkoMoshPatch,
            "anchored",
            PhaseFunctions: ["Do Explosion", "BeginFadeOut"]),
        new(
            GekkoWingmanAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            GekkoWingmanPawn,
            "pawn",
            PhaseFunctions: ["Activate Seek", "Bot Using Feedback"],
            ParameterFunctions: ["HandleTargetSelected", "Attack"]),
        new(
            GekkoDizzyAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            GekkoDizzyWave,
            "flight",
            EffectPrefixes: ["FXC_Aggrobot_GoopFlash_Buff", "FXC_Aggrobot_Reclaim"],
            PhaseFunctions: ["MulticastOnProjectileFired"],
            EffectPathProof: true,
            ParameterFunctions: ["MulticastPlayProjectileAudio", "Destroyed Logic"]),
        new(GekkoDizzyShot, "flight"),
        new(GekkoDizzyFall, "flight"),
        new(
            GekkoThrashAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"],
            EffectPrefixes: ["FXC_Aggrobot_"],
            EffectPathProof: true),
        new(
            GekkoThrashPawnAbility,
            "equipment",
            FlagFields: ["InPersistentData"]),
        new(
            GekkoThrashPawn,
            "pawn",
            ReferenceFields: ["PlayerState", "Controller"]),
        new(
            GekkoOrbMosh,
            "anchored",
            FlagFields: ["Hidden"],
            PhaseFunctions: ["Pause Expiration Timer", "Start Shrinking"]),
        new(
            GekkoOrbWingman,
            "anchored",
            FlagFields: ["Hidden"],
            PhaseFunctions: ["Pause Expiration Timer", "Start Shrinking"]),
        new(
            GekkoOrbWingmanPlanted,
            "anchored",
            FlagFields: ["Hidden"]),
        new(
            GekkoOrbDizzy,
            "anchored",
            FlagFields: ["Hidden"],
            PhaseFunctions: ["Pause Expiration Timer", "Start Shrinking"]),
        new(
            GekkoOrbThrash,
            "anchored",
            FlagFields: ["Hidden"],
            PhaseFunctions: ["Pause Expiration Timer", "Start Shrinking"])
    ];

    /// <summary>
    /// The Hush constants come from the Paprika folder tree. The E slot has two redirect
    /// projectiles, overhand and underhand, and the X slot has a levitate zone, a force proxy actor
    /// and its manager.
    /// </summary>
    public const string HushPullBlastAbility =
        "/Game/Characters/Paprika/S0/Ability_4/Ability_Paprika_4_PullBlast.Ability_Paprika_4_PullBlast_C";

    public const string HushPullBlastObject =
        "/Game/Characters/Paprika/S0/Ability_4/GameObject_Paprika_4_PullBlast.GameObject_Paprika_4_PullBlast_C";

    public const string HushPullAbility =
        "/Game/Characters/Paprika/S0/Ability_E/Ability_Paprika_E_RedirectPull.Ability_Paprika_E_RedirectPull_C";

    /// <summary>
    /// The overhand pull projectile names only the vector field "Selected Point" (with a space).
    /// The underhand variant below repeats that vector field and adds attachment references and
    /// phases.
    /// </summary>
    public const string HushPullProjectile =
        "/Game/Characters/Paprika/S0/Ability_E/Projectile_Paprika_E_RedirectPull.Projectile_Paprika_E_RedirectPull_C";

    /// <summary>
    /// The underhand projectile is a "flight" entry that names AttachParent and AttachComponent as
    /// references. It lists six phase functions covering redirect guides, holster unhide, cosmetic
    /// lerp and trail, detach, and the initial fuse timer effect.
    /// </summary>
    public const string HushPullUnderhand =
        "/Game/Characters/Paprika/S0/Ability_E/Projectile_Paprika_E_RedirectPull_Underhand.Projectile_Paprika_E_RedirectPull_Underhand_C";

    public const string HushPullArea =
        "/Game/Characters/Paprika/S0/Ability_E/GameObject_Paprika_E_RedirectPullArea.GameObject_Paprika_E_RedirectPullArea_C";

    public const string HushSuspensionAbility =
        "/Game/Characters/Paprika/S0/Ability_X/Ability_Paprika_X_FullBendPop.Ability_Paprika_X_FullBendPop_C";

    public const string HushLevitateZone =
        "/Game/Characters/Paprika/S0/Ability_X/GameObject_Paprika_X_LevitateZone.GameObject_Paprika_X_LevitateZone_C";

    /// <summary>
    /// An Actor asset bound as "anchored". As with the camera pawn in BuildCurrent, the kind is set
    /// per entry and not from the path prefix.
    /// </summary>
    public const string HushForceProxy =
        "/Game/Characters/Paprika/S0/Ability_X/Actor_Paprika_X_ForceModuleProxy.Actor_Paprika_X_ForceModuleProxy_C";

    public const string HushForceManager =
        "/Game/Characters/Paprika/S0/Ability_X/GameObject_Paprika_X_ForceProxyManager.GameObject_Paprika_X_ForceProxyManager_C";

    public const string HushPassiveAbility =
        "/Game/Characters/Paprika/S0/Passive/Ability_Paprika_Passive_Telekinesis.Ability_Paprika_Passive_Telekinesis_C";

    /// <summary>
    /// The PullBlast ability names the reference field "Spawned Blast" and the pull ability names
    /// Projectile. The passive ability is a bare "equipment" entry with neither flag nor phase.
    /// </summary>
    public static readonly SourceMotionBinding[] HushProfiles =
    [
        new(
            HushPullBlastAbility,
            "equipment",
            ReferenceFields: ["Spawned Blast"],
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(HushPullBlastObject, "anchored"),
        new(
            HushPullAbility,
            "equipment",
            ReferenceFields: ["Projectile"],
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            HushPullProjectile,
            "flight",
            VectorFields: ["Selected Point"]),
        new(
            HushPullUnderhand,
            "flight",
            ReferenceFields: ["AttachParent", "AttachComponent"],
            VectorFields: ["Selected Point"],
            PhaseFunctions:
            [
                "HideRedirectGuides",
                "MulticastUnhideFromHolster",
                "MulticastStartCosmeticLerp",
                "DetachProjectileForRedirect",
                "MulticastStartPostRedirectCosmeticTrail",
                "MulticastStopInitalFuseTimerFXC"
            ]),
        new(HushPullArea, "anchored"),
        new(
            HushSuspensionAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(HushLevitateZone, "anchored"),
        new(HushForceProxy, "anchored"),
        new(HushForceManager, "anchored"),
        new(HushPassiveAbility, "equipment")
    ];

    /// <summary>
    /// The Miks constants come from the Iris folder tree. The Ability_4 folder holds the Thumper
    /// ability with two projectile-and-object pairs, one for concuss and one for heal.
    /// </summary>
    public const string MiksThumperAbility =
        "/Game/Characters/Iris/S0/Ability_4/Ability_Iris_Thumper.Ability_Iris_Thumper_C";

    /// <summary>
    /// The concuss and heal objects both carry the single phase Lift, and the concuss pulse object
    /// is bare.
    /// </summary>
    public const string MiksConcussObject =
        "/Game/Characters/Iris/S0/Ability_4/GameObject_Thumper_Concuss.GameObject_Thumper_Concuss_C";

    public const string MiksConcussPulse =
        "/Game/Characters/Iris/S0/Ability_4/GameObject_Thumper_ConcussPulse.GameObject_Thumper_ConcussPulse_C";

    public const string MiksConcussProjectile =
        "/Game/Characters/Iris/S0/Ability_4/Projectile_Thumper_Concuss.Projectile_Thumper_Concuss_C";

    public const string MiksHealObject =
        "/Game/Characters/Iris/S0/Ability_4/GameObject_Thumper_Heal.GameObject_Thumper_Heal_C";

    public const string MiksHealProjectile =
        "/Game/Characters/Iris/S0/Ability_4/Projectile_Thumper_Heal.Projectile_Thumper_Heal_C";

    /// <summary>
    /// The Harmonize ability has no object or projectile constant beside it and appears only as an
    /// ability entry.
    /// </summary>
    public const string MiksHarmonizeAbility =
        "/Game/Characters/Iris/S0/Ability_Q/Ability_Iris_Harmonize.Ability_Iris_Harmonize_C";

    public const string MiksSmokeAbility =
        "/Game/Characters/Iris/S0/Ability_E/Ability_Iris_E_MT_Smoke_Production.Ability_Iris_E_MT_Smoke_Production_C";

    public const string MiksSmoke =
        "/Game/Characters/Iris/S0/Ability_E/GameObject_Iris_E_Smoke.GameObject_Iris_E_Smoke_C";

    public const string MiksSonicNativeAbility =
        "/Game/Characters/Iris/S0/Ability_X/SonicWave/Ability_Iris_X_SonicWave.Ability_Iris_X_SonicWave_C";

    /// <summary>
    /// Its entry carries the phase "Multicast Timer Expired", spaces included.
    /// </summary>
    public const string MiksSonicNativeWave =
        "/Game/Characters/Iris/S0/Ability_X/SonicWave/GameObject_Iris_X_SonicWave.GameObject_Iris_X_SonicWave_C";

    /// <summary>
    /// The Thumper ability lists Multicast_UnHideThumperBone before the shared persistent-data
    /// phase, and the other ability entries list that phase alone.
    /// </summary>
    public static readonly SourceMotionBinding[] MiksProfiles =
    [
        new(
            MiksThumperAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["Multicast_UnHideThumperBone", "MulticastOnItemMovedToPersistentData"]),
        new(MiksConcussProjectile, "flight"),
        new(
            MiksConcussObject,
            "anchored",
            PhaseFunctions: ["Lift"]),
        new(MiksConcussPulse, "anchored"),
        new(MiksHealProjectile, "flight"),
        new(
            MiksHealObject,
            "anchored",
            PhaseFunctions: ["Lift"]),
        new(
            MiksHarmonizeAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            MiksSmokeAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(MiksSmoke, "anchored"),
        new(
            MiksSonicNativeAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            MiksSonicNativeWave,
            "anchored",
            PhaseFunctions: ["Multicast Timer Expired"])
    ];

    /// <summary>
    /// The Neon constants come from the Sprinter folder tree and are used only in NeonProfiles.
    /// </summary>
    public const string NeonTunnelAbility =
        "/Game/Characters/Sprinter/S0/Ability_4/Ability_Sprinter_4_Tunnel_Production.Ability_Sprinter_4_Tunnel_Production_C";

    public const string NeonTunnel =
        "/Game/Characters/Sprinter/S0/Ability_4/GameObject_Sprinter_4_Tunnel.GameObject_Sprinter_4_Tunnel_C";

    public const string NeonTunnelProjectile =
        "/Game/Characters/Sprinter/S0/Ability_4/Projectile_Neon_C_Tunnel.Projectile_Neon_C_Tunnel_C";

    /// <summary>
    /// The sprint ability carries both three full effect names and the prefix FXC_Sprinter_. Every
    /// listed name begins with that prefix, so each name is covered twice over, once as a full name
    /// and once by the stem.
    /// </summary>
    public const string NeonSprintAbility =
        "/Game/Characters/Sprinter/S0/Ability_E/Ability_Sprinter_E_Sprint_Production.Ability_Sprinter_E_Sprint_Production_C";

    public const string NeonBoltAbility =
        "/Game/Characters/Sprinter/S0/Ability_Q/Ability_Sprinter_Q_GroundStrike_Production.Ability_Sprinter_Q_GroundStrike_Production_C";

    public const string NeonBoltSphere =
        "/Game/Characters/Sprinter/S0/Ability_Q/GameObject_Sprinter_Q_ElectricSphere.GameObject_Sprinter_Q_ElectricSphere_C";

    public const string NeonBoltProjectile =
        "/Game/Characters/Sprinter/S0/Ability_Q/Projectile_Sprinter_4_GroundStrike.Projectile_Sprinter_4_GroundStrike_C";

    public const string NeonOverdriveAbility =
        "/Game/Characters/Sprinter/S0/Ability_X/Ability_Sprinter_X_LightningGun_Production.Ability_Sprinter_X_LightningGun_Production_C";

    /// <summary>
    /// The overdrive gun entry names OwningPrimaryDataAsset as a reference field and carries the
    /// persistent-data phase without the InPersistentData flag.
    /// </summary>
    public const string NeonOverdriveGun =
        "/Game/Characters/Sprinter/S0/Ability_X/Gun_Sprinter_X_HeavyLightningGun_Production.Gun_Sprinter_X_HeavyLightningGun_Production_C";

    public const string NeonPassiveAbility =
        "/Game/Characters/Sprinter/S0/Passive/Ability_Sprinter_Passive.Ability_Sprinter_Passive_C";

    /// <summary>
    /// The tunnel object carries BeginBuildingWall as its phase. The tunnel and bolt projectiles
    /// are plain "flight" entries, and the passive ability has the phase but no flag.
    /// </summary>
    public static readonly SourceMotionBinding[] NeonProfiles =
    [
        new(
            NeonTunnelAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            NeonTunnel,
            "anchored",
            PhaseFunctions: ["BeginBuildingWall"]),
        new(NeonTunnelProjectile, "flight"),
        new(
            NeonSprintAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"],
            EffectPaths:
            [
                "FXC_Sprinter_E_SprintingActive_C",
                "FXC_Sprinter_CrouchSlide_C",
                "FXC_Sprinter_X_Beam_Ability_C"
            ],
            EffectPrefixes: ["FXC_Sprinter_"],
            EffectPathProof: true),
        new(
            NeonBoltAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(NeonBoltProjectile, "flight"),
        new(NeonBoltSphere, "anchored"),
        new(
            NeonOverdriveAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            NeonOverdriveGun,
            "equipment",
            ReferenceFields: ["OwningPrimaryDataAsset"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            NeonPassiveAbility,
            "equipment",
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"])
    ];

    /// <summary>
    /// The Omen constants come from the Wraith folder tree. The Paranoia missile projectile itself
    /// is the Paranoia constant used by NearsightProfiles.
    /// </summary>
    public const string OmenStepAbility =
        "/Game/Characters/Wraith/S0/Ability_E/Ability_Wraith_E_ShortTeleport.Ability_Wraith_E_ShortTeleport_C";

    public const string OmenParanoiaAbility =
        "/Game/Characters/Wraith/S0/Ability_Q/Ability_Wraith_Q_NearsightMissile.Ability_Wraith_Q_NearsightMissile_C";

    /// <summary>
    /// The trajectory warning object is a bare "anchored" entry. The Paranoia ability refers to it
    /// through the reference field name WarningActor.
    /// </summary>
    public const string OmenTrajectoryWarning =
        "/Game/Characters/Wraith/S0/Ability_Q/GameObject_Wraith_Q_NearsightMissile_TrajectoryWarning.GameObject_Wraith_Q_NearsightMissile_TrajectoryWarning_C";

    public const string OmenGlobalAbility =
        "/Game/Characters/Wraith/S0/Ability_X/Ability_Wraith_X_GlobalTeleport.Ability_Wraith_X_GlobalTeleport_C";

    /// <summary>
    /// An Intention asset bound as "anchored" with no fields.
    /// </summary>
    public const string OmenIntention =
        "/Game/Characters/Wraith/S0/Ability_X/Intention_Wraith_X_GlobalTeleport.Intention_Wraith_X_GlobalTeleport_C";

    /// <summary>
    /// The step ability carries six effect names that include global-teleport effects from the X
    /// slot. The Paranoia ability names Projectile and WarningActor, the same reference pair given
    /// to IsoMissileAbility.
    /// </summary>
    public static readonly SourceMotionBinding[] OmenProfiles =
    [
        new(
            OmenStepAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"],
            EffectPaths:
            [
                "FXC_Wraith_E_TargetingVisuals_C",
                "FXC_Wraith_E_ShortTeleport_Depart_C",
                "FXC_Wraith_E_ShortTeleport_Arrive_C",
                "FXC_Wraith_X_GlobalTeleport_WorldMapWidget_C",
                "FXC_Wraith_X_GlobalTeleport_Depart_C",
                "FXC_Wraith_X_GlobalTeleport_EtherealFormMovementLocked_C"
            ],
            EffectPathProof: true),
        new(
            OmenParanoiaAbility,
            "equipment",
            ReferenceFields: ["Projectile", "WarningActor"],
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(OmenTrajectoryWarning, "anchored"),
        new(
            OmenGlobalAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(OmenIntention, "anchored")
    ];

    /// <summary>
    /// Phoenix's flare curve projectiles are written inline in BuildCurrent rather than here. This
    /// group holds the wall and molotov projectiles and two ability classes.
    /// </summary>
    public const string PhoenixWallProjectile =
        "/Game/Characters/Phoenix/S0/Ability_Q/Production/Projectile_Phoenix_Q_FlameWall_ThroughWall.Projectile_Phoenix_Q_FlameWall_ThroughWall_C";

    public const string PhoenixMolotovAbility =
        "/Game/Characters/Phoenix/S0/Ability_4/Production/Ability_Phoenix_4_Molotov_Production.Ability_Phoenix_4_Molotov_Production_C";

    public const string PhoenixMolotovProjectile =
        "/Game/Characters/Phoenix/S0/Ability_4/Production/Projectile_Phoenix_4_Molotov_Production.Projectile_Phoenix_4_Molotov_Production_C";

    public const string PhoenixUltAbility =
        "/Game/Characters/Phoenix/S0/Ability_X/Production/Ability_Phoenix_X_SelfRes_Production.Ability_Phoenix_X_SelfRes_Production_C";

    /// <summary>
    /// The ult ability carries sixteen effect names spanning all four slots plus shared fire
    /// effects, with EffectPathProof set. The molotov ability pairs the flag with the
    /// persistent-data phase.
    /// </summary>
    public static readonly SourceMotionBinding[] PhoenixProfiles =
    [
        new(PhoenixWallProjectile, "flight"),
        new(
            PhoenixMolotovAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(PhoenixMolotovProjectile, "flight"),
        new(
            PhoenixUltAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            EffectPaths:
            [
                "FXC_Phoenix_X_Active_Production_C",
                "FXC_Phoenix_X_Timeout_Production_C",
                "FXC_Phoenix_X_Death_Production_C",
                "FXC_Phoenix_X_Teleport_Production_C",
                "FXC_Phoenix_X_SelfRes_Production_C",
                "FXC_Phoenix_Q_ProjectileTargeting_Production_C",
                "FXC_Phoenix_HealingFire_Production_C",
                "FXC_Phoenix_4_Cast_Production_C",
                "FXC_Phoenix_Q_Cast_Production_C",
                "FXC_Phoenix_Q_CastFinish_Production_C",
                "FXC_Phoenix_E_ThrowLeft_Production_C",
                "FXC_Phoenix_E_ThrowRight_Production_C",
                "FXC_Phoenix_X_Cast_Production_C",
                "FXC_Phoenix_X_ResAtLocation_Production_C",
                "FXC_Phoenix_Q_WallBlind_Production_C",
                "FXC_Phoenix_FireDamage_Production_C"
            ],
            EffectPathProof: true)
    ];

    /// <summary>
    /// The Raze constants come from the Clay folder tree. The Ability_4 folder holds a primary, a
    /// secondary and a spawner projectile, all bound as "flight".
    /// </summary>
    public const string RazeBotAbility =
        "/Game/Characters/Clay/S0/Ability_E/Ability_Clay_E_Boomba.Ability_Clay_E_Boomba_C";

    /// <summary>
    /// The bot pawn is a bare "pawn" entry. Its ability lists MulticastOnBoombaNoLongerActivatable
    /// before the shared persistent-data phase.
    /// </summary>
    public const string RazeBotPawn =
        "/Game/Characters/Clay/S0/Ability_E/Pawn_Clay_E_Boomba.Pawn_Clay_E_Boomba_C";

    public const string RazeSatchelAbility =
        "/Game/Characters/Clay/S0/Ability_Q/Ability_Clay_Q_Satchel.Ability_Clay_Q_Satchel_C";

    public const string RazeSatchelProjectile =
        "/Game/Characters/Clay/S0/Ability_Q/Projectile_Clay_Q_Satchel_Arming.Projectile_Clay_Q_Satchel_Arming_C";

    public const string RazeSatchelExplosion =
        "/Game/Characters/Clay/S0/Ability_Q/GameObject_Clay_Q_Explosion.GameObject_Clay_Q_Explosion_C";

    public const string RazePaintAbility =
        "/Game/Characters/Clay/S0/Ability_4/Ability_Clay_4_ClusterGrenade.Ability_Clay_4_ClusterGrenade_C";

    public const string RazePaintPrimary =
        "/Game/Characters/Clay/S0/Ability_4/Projectile_Clay_4_Projectile_Primary.Projectile_Clay_4_Projectile_Primary_C";

    public const string RazePaintSecondary =
        "/Game/Characters/Clay/S0/Ability_4/Projectile_Clay_4_Projectile_Secondary.Projectile_Clay_4_Projectile_Secondary_C";

    public const string RazePaintSpawner =
        "/Game/Characters/Clay/S0/Ability_4/Projectile_Clay_4_Projectile_SecondarySpawner.Projectile_Clay_4_Projectile_SecondarySpawner_C";

    public const string RazeShowstopperAbility =
        "/Game/Characters/Clay/S0/Ability_X/Ability_Clay_X_RocketLauncher.Ability_Clay_X_RocketLauncher_C";

    public const string RazeRocket =
        "/Game/Characters/Clay/S0/Ability_X/Projectile_Clay_X_Rocket.Projectile_Clay_X_Rocket_C";

    /// <summary>
    /// Every ability entry here flags InPersistentData and lists
    /// MulticastOnItemMovedToPersistentData. The satchel explosion is the group's only "anchored"
    /// entry.
    /// </summary>
    public static readonly SourceMotionBinding[] RazeProfiles =
    [
        new(
            RazeBotAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnBoombaNoLongerActivatable", "MulticastOnItemMovedToPersistentData"]),
        new(RazeBotPawn, "pawn"),
        new(
            RazeSatchelAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(RazeSatchelProjectile, "flight"),
        new(RazeSatchelExplosion, "anchored"),
        new(
            RazePaintAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(RazePaintPrimary, "flight"),
        new(RazePaintSecondary, "flight"),
        new(RazePaintSpawner, "flight"),
        new(
            RazeShowstopperAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(RazeRocket, "flight")
    ];

    /// <summary>
    /// The Sage constants come from the Thorne folder tree. The wall ability produces a wall object
    /// and separate wall segment objects.
    /// </summary>
    public const string SageWallAbility =
        "/Game/Characters/Thorne/S0/Ability_E/Ability_Thorne_E_Wall_Fortifying.Ability_Thorne_E_Wall_Fortifying_C";

    public const string SageWall =
        "/Game/Characters/Thorne/S0/Ability_E/GameObject_Thorne_E_Wall_Fortifying.GameObject_Thorne_E_Wall_Fortifying_C";

    /// <summary>
    /// Each wall segment entry flags IsAlive instead of Hidden or InPersistentData and lists
    /// DisableCollision as its phase.
    /// </summary>
    public const string SageWallSegment =
        "/Game/Characters/Thorne/S0/Ability_E/GameObject_Thorne_E_Wall_Segment_Fortifying.GameObject_Thorne_E_Wall_Segment_Fortifying_C";

    public const string SageSlowAbility =
        "/Game/Characters/Thorne/S0/Ability_4/Ability_Thorne_4_SlowField_Production.Ability_Thorne_4_SlowField_Production_C";

    /// <summary>
    /// The asset name spells SlowFIeld with a capital I, and the string is passed exactly as
    /// written.
    /// </summary>
    public const string SageSlowProjectile =
        "/Game/Characters/Thorne/S0/Ability_4/Projectile_Thorne_4_SlowFIeld_Production.Projectile_Thorne_4_SlowFIeld_Production_C";

    /// <summary>
    /// The slow patch uses MulticastBeginDissipate as its phase, not the BeginFadeOut name used by
    /// the other patches.
    /// </summary>
    public const string SageSlowPatch =
        "/Game/Characters/Thorne/S0/Ability_4/Patch_Thorne_4_SlowField_Production.Patch_Thorne_4_SlowField_Production_C";

    public const string SageHealAbility =
        "/Game/Characters/Thorne/S0/Ability_Q/Ability_Thorne_Q_Heal_Production_New.Ability_Thorne_Q_Heal_Production_New_C";

    public const string SageResurrectAbility =
        "/Game/Characters/Thorne/S0/Ability_X/Ability_Thorne_X_Resurrect_Production.Ability_Thorne_X_Resurrect_Production_C";

    /// <summary>
    /// The heal and resurrect ability entries flag InPersistentData without a phase function. The
    /// wall and slow abilities add the persistent-data phase.
    /// </summary>
    public static readonly SourceMotionBinding[] SageProfiles =
    [
        new(
            SageWallAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(SageWall, "anchored"),
        new(
            SageWallSegment,
            "anchored",
            FlagFields: ["IsAlive"],
            PhaseFunctions: ["DisableCollision"]),
        new(
            SageSlowAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(SageSlowProjectile, "flight"),
        new(
            SageSlowPatch,
            "anchored",
            PhaseFunctions: ["MulticastBeginDissipate"]),
        new(
            SageHealAbility,
            "equipment",
            FlagFields: ["InPersistentData"]),
        new(
            SageResurrectAbility,
            "equipment",
            FlagFields: ["InPersistentData"])
    ];

    /// <summary>
    /// The Yoru constants come from the Stealth folder tree. YoruDecoyPawn is not in YoruProfiles;
    /// BuildCurrent adds it on its own with decoy effect paths.
    /// </summary>
    public const string YoruDecoyAbility =
        "/Game/Characters/Stealth/S0/Ability_4/Ability_Stealth_4_Decoy.Ability_Stealth_4_Decoy_C";

    public const string YoruDecoyPawn =
        "/Game/Characters/Stealth/S0/Ability_4/Pawn_Stealth_4_Decoy_V2.Pawn_Stealth_4_Decoy_V2_C";

    public const string YoruTeleportAbility =
        "/Game/Characters/Stealth/S0/Ability_E/Ability_Stealth_E_Teleport.Ability_Stealth_E_Teleport_C";

    /// <summary>
    /// Both fake-teleport pawns take their phase list from PawnAbilityWindow.GatecrashFunctions
    /// rather than a literal here. The moving and stationary entries therefore receive the same
    /// value, and it stays in step with that member.
    /// </summary>
    public const string YoruTeleportMoving =
        "/Game/Characters/Stealth/S0/Ability_E/Pawn_Stealth_E_TeleporterMoving_FakeTP.Pawn_Stealth_E_TeleporterMoving_FakeTP_C";

    public const string YoruTeleportStationary =
        "/Game/Characters/Stealth/S0/Ability_E/Pawn_Stealth_E_TeleporterStationary_FakeTP.Pawn_Stealth_E_TeleporterStationary_FakeTP_C";

    public const string YoruFlashAbility =
        "/Game/Characters/Stealth/S0/Ability_Q/Ability_Stealth_Q_BounceFlash.Ability_Stealth_Q_BounceFlash_C";

    /// <summary>
    /// The cloak ability's five effect entries are package paths without the .Name_C class suffix.
    /// That is the same form used for the decoy effects and for one bee damage effect in
    /// DeployableProfiles.
    /// </summary>
    public const string YoruCloakAbility =
        "/Game/Characters/Stealth/S0/Ability_X/Ability_Stealth_X_Cloak_Equip.Ability_Stealth_X_Cloak_Equip_C";

    /// <summary>
    /// The four ability entries pair InPersistentData with the persistent-data phase, and the two
    /// teleport pawns are bound as "pawn" with the shared Gatecrash phase list.
    /// </summary>
    public static readonly SourceMotionBinding[] YoruProfiles =
    [
        new(
            YoruDecoyAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            YoruTeleportAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            YoruTeleportMoving,
            "pawn",
            PhaseFunctions: PawnAbilityWindow.GatecrashFunctions),
        new(
            YoruTeleportStationary,
            "pawn",
            PhaseFunctions: PawnAbilityWindow.GatecrashFunctions),
        new(
            YoruFlashAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            YoruCloakAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"],
            EffectPaths:
            [
                "/Game/Characters/Stealth/S0/Ability_X/FXC_Stealth_StartCloak",
                "/Game/Characters/Stealth/S0/Ability_X/FXC_Stealth_X_Cloaked",
                "/Game/Characters/Stealth/S0/Ability_X/FXC_Stealth_X_Timer",
                "/Game/Characters/Stealth/S0/Ability_X/FXC_Stealth_DeCloak",
                "/Game/Characters/Stealth/S0/Ability_X/FXC_Stealth_SoftRevealWarning"
            ],
            EffectPathProof: true)
    ];

    /// <summary>
    /// The Iso constants come from the Sequoia folder tree, and IsoProfiles lists each ability
    /// before the objects or projectiles in its folder.
    /// </summary>
    public const string IsoWaveAbility =
        "/Game/Characters/Sequoia/S0/Ability_4/Ability_Sequoia_4_Wave.Ability_Sequoia_4_Wave_C";

    public const string IsoMovingCover =
        "/Game/Characters/Sequoia/S0/Ability_4/GameObject_Sequoia_4_MovingCover.GameObject_Sequoia_4_MovingCover_C";

    /// <summary>
    /// The slower moving cover variant is a separate "anchored" entry; its path differs from
    /// IsoMovingCover only by the _Slower suffix.
    /// </summary>
    public const string IsoMovingCoverSlower =
        "/Game/Characters/Sequoia/S0/Ability_4/GameObject_Sequoia_4_MovingCover_Slower.GameObject_Sequoia_4_MovingCover_Slower_C";

    public const string IsoMissileAbility =
        "/Game/Characters/Sequoia/S0/Ability_Q/Ability_Sequoia_Q_FragileMissilePrototypeEquipped.Ability_Sequoia_Q_FragileMissilePrototypeEquipped_C";

    public const string IsoMissile =
        "/Game/Characters/Sequoia/S0/Ability_Q/Projectile_Sequoia_Q_FragileMissile.Projectile_Sequoia_Q_FragileMissile_C";

    public const string IsoMissileWarning =
        "/Game/Characters/Sequoia/S0/Ability_Q/GameObject_Sequoia_Q_FragileMissile_TrajectoryWarning.GameObject_Sequoia_Q_FragileMissile_TrajectoryWarning_C";

    public const string IsoBallAbility =
        "/Game/Characters/Sequoia/S0/Ability_E/WreckingBall/Ability_Sequoia_E_WreckingBall.Ability_Sequoia_E_WreckingBall_C";

    public const string IsoOrb =
        "/Game/Characters/Sequoia/S0/Ability_E/WreckingBall/GameObject_Sequoia_E_Orb.GameObject_Sequoia_E_Orb_C";

    /// <summary>
    /// The shield object names AttachParent and AttachComponent, and the arena cover repeats that
    /// pair and adds the Hidden flag.
    /// </summary>
    public const string IsoShield =
        "/Game/Characters/Sequoia/S0/Ability_E/WreckingBall/GameObject_Sequoia_E_Shield.GameObject_Sequoia_E_Shield_C";

    public const string IsoArenaAbility =
        "/Game/Characters/Sequoia/S0/Ability_X/Ability_X_Sequoia_ArenaLineCapture.Ability_X_Sequoia_ArenaLineCapture_C";

    /// <summary>
    /// An Actor asset bound as "anchored" with the single reference field AssignedPlayspace.
    /// </summary>
    public const string IsoArena =
        "/Game/Characters/Sequoia/S0/Ability_X/Actor_Sequoia_X_StandardArena.Actor_Sequoia_X_StandardArena_C";

    public const string IsoArenaCover =
        "/Game/Characters/Sequoia/S0/Ability_X/GameObject_Sequoia_X_ArenaCover.GameObject_Sequoia_X_ArenaCover_C";

    public const string IsoLineCapture =
        "/Game/Characters/Sequoia/S0/Ability_X/GameObject_Sequoia_X_LineCapture.GameObject_Sequoia_X_LineCapture_C";

    /// <summary>
    /// The Iso ability entries flag InPersistentData but none of them lists a phase function. The
    /// missile ability names Projectile and WarningActor as references.
    /// </summary>
    public static readonly SourceMotionBinding[] IsoProfiles =
    [
        new(
            IsoWaveAbility,
            "equipment",
            FlagFields: ["InPersistentData"]),
        new(IsoMovingCover, "anchored"),
        new(IsoMovingCoverSlower, "anchored"),
        new(
            IsoMissileAbility,
            "equipment",
            ReferenceFields: ["Projectile", "WarningActor"],
            FlagFields: ["InPersistentData"]),
        new(IsoMissile, "flight"),
        new(IsoMissileWarning, "anchored"),
        new(
            IsoBallAbility,
            "equipment",
            FlagFields: ["InPersistentData"]),
        new(IsoOrb, "anchored"),
        new(
            IsoShield,
            "anchored",
            ReferenceFields: ["AttachParent", "AttachComponent"]),
        new(
            IsoArenaAbility,
            "equipment",
            FlagFields: ["InPersistentData"]),
        new(
            IsoArena,
            "anchored",
            ReferenceFields: ["AssignedPlayspace"]),
        new(
            IsoArenaCover,
            "anchored",
            ReferenceFields: ["AttachParent", "AttachComponent"],
            FlagFields: ["Hidden"]),
        new(IsoLineCapture, "anchored")
    ];

    /// <summary>
    /// The Jett constants come from the Wushu folder tree. The smoke zone and smoke projectile in
    /// that tree are listed in SmokeProfiles instead.
    /// </summary>
    public const string JettDash =
        "/Game/Characters/Wushu/S0/Ability_E/Ability_Wushu_E_Dash.Ability_Wushu_E_Dash_C";

    public const string JettBoost =
        "/Game/Characters/Wushu/S0/Ability_Q/Ability_Wushu_Q_CycloneBoost.Ability_Wushu_Q_CycloneBoost_C";

    public const string JettDaggers =
        "/Game/Characters/Wushu/S0/Ability_X/Ability_Wushu_X_Dagger_Production.Ability_Wushu_X_Dagger_Production_C";

    public const string JettGlide =
        "/Game/Characters/Wushu/S0/Glide/Ability_Wushu_Passive_Glide.Ability_Wushu_Passive_Glide_C";

    /// <summary>
    /// The dash ability carries ten effect names covering the E, Q and X slots, including four
    /// numbered dagger throws and a throw-all. The glide passive is a bare "equipment" entry.
    /// </summary>
    public static readonly SourceMotionBinding[] JettProfiles =
    [
        new(
            JettDash,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"],
            EffectPaths:
            [
                "FXC_Wushu_E_AbilityActive_C",
                "FXC_Wushu_E_Primed_C",
                "FXC_Wushu_E_Dashing_C",
                "FXC_Wushu_Q_CycloneCast_C",
                "FXC_Wushu_X_DaggerActivate_C",
                "FXC_Wushu_X_DaggerThrow1_C",
                "FXC_Wushu_X_DaggerThrow2_C",
                "FXC_Wushu_X_DaggerThrow3_C",
                "FXC_Wushu_X_DaggerThrow4_C",
                "FXC_Wushu_X_DaggerThrowAll_C"
            ],
            EffectPathProof: true),
        new(
            JettBoost,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            JettDaggers,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(JettGlide, "equipment")
    ];

    /// <summary>
    /// KayoProfiles uses this semtex ability constant. The Q-slot semtex projectile is an inline
    /// entry in BuildCurrent with the trailing value 3.
    /// </summary>
    public const string KayoSemtexAbility =
        "/Game/Characters/Grenadier/S0/Ability_Q/Ability_Grenadier_Q_BasicSemtex.Ability_Grenadier_Q_BasicSemtex_C";

    public const string KayoFragAbility =
        "/Game/Characters/Grenadier/S0/Ability_Q/Ability_Grenadier_Q_BasicSemtex.Ability_Grenadier_Q_BasicSemtex_C";

    /// <summary>
    /// The knife ability pairs InPersistentData with the persistent-data phase. Its suppression
    /// pulse object, KayoPulse, is added inline in BuildCurrent, not in KayoProfiles.
    /// </summary>
    public const string KayoKnifeAbility =
        "/Game/Characters/Grenadier/S0/Ability_E/Ability_E_Grenadier_EMPKnife.Ability_E_Grenadier_EMPKnife_C";

    public const string KayoPulse =
        "/Game/Characters/Grenadier/S0/Ability_E/Gameobject_Grenadier_E_SuppressionPulse.Gameobject_Grenadier_E_SuppressionPulse_C";

    /// <summary>
    /// The ult ability carries seven effect names with EffectPathProof set, including powered-off
    /// and downed effects, and its pulse object is KayoUltPulse.
    /// </summary>
    public const string KayoUltAbility =
        "/Game/Characters/Grenadier/S0/Ability_X/Ability_Grenadier_X_OverloadPulse.Ability_Grenadier_X_OverloadPulse_C";

    public const string KayoUltPulse =
        "/Game/Characters/Grenadier/S0/Ability_X/Gameobject_Grenadier_X_UltPulse.Gameobject_Grenadier_X_UltPulse_C";

    /// <summary>
    /// Three ability entries and one anchored pulse. The flash projectiles and suppression blade
    /// for this kit are inline entries in BuildCurrent.
    /// </summary>
    public static readonly SourceMotionBinding[] KayoProfiles =
    [
        new(
            KayoSemtexAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            KayoKnifeAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            KayoUltAbility,
            "equipment",
            EffectPaths:
            [
                "FXC_Grenadier_X_Empowered_C",
                "FXC_Grenadier_X_Downed_C",
                "FXC_Grenadier_PoweredOff_Loop_C",
                "FXC_Grenadier_X_Cast_C",
                "FXC_Grenadier_X_WorldPulse_C",
                "FXC_Grenadier_X_WorldPulse_Last_C",
                "FXC_Grenadier_PoweredOff_C"
            ],
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"],
            EffectPathProof: true),
        new(KayoUltPulse, "anchored")
    ];

    /// <summary>
    /// The Terra constants fill the array named WaylayProfiles. The constant prefix and the array
    /// name differ, and the array is referred to by that name in BuildCurrent.
    /// </summary>
    public const string TerraSlowAbility =
        "/Game/Characters/Terra/S0/Ability_4/Ability_Terra_C_TimeSlowGrenade.Ability_Terra_C_TimeSlowGrenade_C";

    public const string TerraSlowProjectile =
        "/Game/Characters/Terra/S0/Ability_4/Projectile_Terra_C_TimeSlowGrenade.Projectile_Terra_C_TimeSlowGrenade_C";

    public const string TerraSlowExplosion =
        "/Game/Characters/Terra/S0/Ability_4/GameObject_Terra_C_TimeSlowGrenade_Explosion.GameObject_Terra_C_TimeSlowGrenade_Explosion_C";

    /// <summary>
    /// The rewind ability flags IsRecording and IsRewinding instead of InPersistentData. It names
    /// RewindEndPointLocation as a vector field and lists Multicast_OnSuccessfulCast before the
    /// shared persistent-data phase.
    /// </summary>
    public const string TerraRewindAbility =
        "/Game/Characters/Terra/S0/Ability_E/Ability_Terra_E_RewindTime.Ability_Terra_E_RewindTime_C";

    public const string TerraRewindTarget =
        "/Game/Characters/Terra/S0/Ability_E/GameObject_Terra_E_RewindTime_RewindTarget.GameObject_Terra_E_RewindTime_RewindTarget_C";

    /// <summary>
    /// The rewind copy for observers is a projectile asset bound as "flight", listed after the
    /// anchored rewind target.
    /// </summary>
    public const string TerraRewindObservers =
        "/Game/Characters/Terra/S0/Ability_E/Projectile_Terra_E_RewindTime_ForObservers.Projectile_Terra_E_RewindTime_ForObservers_C";

    public const string TerraDashAbility =
        "/Game/Characters/Terra/S0/Ability_Q/Ability_Terra_Q_DoubleDash.Ability_Terra_Q_DoubleDash_C";

    /// <summary>
    /// The beam ability uses HandleRoundReset as its phase in place of the persistent-data
    /// multicast, while still flagging InPersistentData.
    /// </summary>
    public const string TerraBeamAbility =
        "/Game/Characters/Terra/S0/Ability_X/Ability_Terra_X_DelayedBeam.Ability_Terra_X_DelayedBeam_C";

    public const string TerraBeam =
        "/Game/Characters/Terra/S0/Ability_X/GameObject_Terra_X_DelayedBeam_Beam.GameObject_Terra_X_DelayedBeam_Beam_C";

    /// <summary>
    /// Each ability entry precedes the projectile, explosion, target or beam from its folder. The
    /// dash ability has no object of its own.
    /// </summary>
    public static readonly SourceMotionBinding[] WaylayProfiles =
    [
        new(
            TerraSlowAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(TerraSlowProjectile, "flight"),
        new(TerraSlowExplosion, "anchored"),
        new(
            TerraRewindAbility,
            "equipment",
            FlagFields: ["IsRecording", "IsRewinding"],
            PhaseFunctions: ["Multicast_OnSuccessfulCast", "MulticastOnItemMovedToPersistentData"],
            VectorFields: ["RewindEndPointLocation"]),
        new(TerraRewindTarget, "anchored"),
        new(TerraRewindObservers, "flight"),
        new(
            TerraDashAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            TerraBeamAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["HandleRoundReset"]),
        new(TerraBeam, "anchored")
    ];

    /// <summary>
    /// The Pine constants fill the array named VetoProfiles. The Q slot holds a trap grenade, a
    /// seize trap and a tether sphere, and the E slot holds a pawn and its spawner projectile.
    /// </summary>
    public const string PineTPAbility =
        "/Game/Characters/Pine/S0/Ability_4/Ability_Pine_4_UsableTP.Ability_Pine_4_UsableTP_C";

    /// <summary>
    /// The usable teleport object flags Hidden. Its ability refers to a target through the
    /// reference field "Current Usable Target", written with spaces.
    /// </summary>
    public const string PineTPObject =
        "/Game/Characters/Pine/S0/Ability_4/GameObject_Pine_4_UsableTeleport.GameObject_Pine_4_UsableTeleport_C";

    public const string PineSeizeAbility =
        "/Game/Characters/Pine/S0/Ability_Q/Ability_Pine_Q_SeizeTrap.Ability_Pine_Q_SeizeTrap_C";

    public const string PineSeizeTrap =
        "/Game/Characters/Pine/S0/Ability_Q/GameObject_Pine_Q_SeizeTrap.GameObject_Pine_Q_SeizeTrap_C";

    public const string PineTether =
        "/Game/Characters/Pine/S0/Ability_Q/GameObject_Pine_Q_Tether_SphereExpansion.GameObject_Pine_Q_Tether_SphereExpansion_C";

    public const string PineTrapGrenade =
        "/Game/Characters/Pine/S0/Ability_Q/Projectile_Pine_Q_TrapGrenade.Projectile_Pine_Q_TrapGrenade_C";

    /// <summary>
    /// The eater ability names "Spawned Deployable" as its reference field. The pawn it produces is
    /// a bare "pawn" entry, and the spawner is "flight".
    /// </summary>
    public const string PineEaterAbility =
        "/Game/Characters/Pine/S0/Ability_E/Ability_Pine_E_RadEater.Ability_Pine_E_RadEater_C";

    public const string PineEaterPawn =
        "/Game/Characters/Pine/S0/Ability_E/Pawn_Pine_E_RadEater.Pawn_Pine_E_RadEater_C";

    public const string PineEaterSpawner =
        "/Game/Characters/Pine/S0/Ability_E/Projectile_Pine_E_RadEaterSpawner.Projectile_Pine_E_RadEaterSpawner_C";

    public const string PineEvoAbility =
        "/Game/Characters/Pine/S0/Ability_X/Ability_Pine_X_SelfBuffVers_Engineering.Ability_Pine_X_SelfBuffVers_Engineering_C";

    /// <summary>
    /// All five ability entries pair InPersistentData with MulticastOnItemMovedToPersistentData.
    /// </summary>
    public static readonly SourceMotionBinding[] VetoProfiles =
    [
        new(
            PineTPAbility,
            "equipment",
            ReferenceFields: ["Current Usable Target"],
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(
            PineTPObject,
            "anchored",
            FlagFields: ["Hidden"]),
        new(
            PineSeizeAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(PineTrapGrenade, "flight"),
        new(PineSeizeTrap, "anchored"),
        new(PineTether, "anchored"),
        new(
            PineEaterAbility,
            "equipment",
            ReferenceFields: ["Spawned Deployable"],
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"]),
        new(PineEaterPawn, "pawn"),
        new(PineEaterSpawner, "flight"),
        new(
            PineEvoAbility,
            "equipment",
            FlagFields: ["InPersistentData"],
            PhaseFunctions: ["MulticastOnItemMovedToPersistentData"])
    ];

    /// <summary>
    /// The single flat array built from everything above. It is declared after all the group arrays
    /// because static field initializers run in textual order. Moved above any of them,
    /// BuildCurrent would read that array while it is still null, AddRange would throw
    /// ArgumentNullException and the whole type would fail to initialize.
    /// </summary>
    public static readonly SourceMotionBinding[] Current = BuildCurrent();

    /// <summary>
    /// Builds Current once, during type initialization. It writes some entries inline, appends a
    /// few single bindings, then appends every group array in a fixed order and copies the result
    /// into a new array. Nothing is sorted, merged or checked for repeated paths, so the position
    /// of an entry in Current depends only on where it is added here.
    /// </summary>
    private static SourceMotionBinding[] BuildCurrent()
    {
        // Inline entries for kits without a group array: Rift markers and zones, Cable objects and
        // projectiles, a Smonk armor ability, the Grenadier, Phoenix, Stealth, Paprika, Hunter and
        // Smonk projectiles. Several flight entries pass a bare third positional argument of 3,
        // the same number that SmokeProfiles give by name as StopHandle: 3. The Rift markers entry
        // is the only one here with two flag fields, Hidden and IsPlacedInWorld.
        var profiles = new List<SourceMotionBinding>
        {
            new(
                "/Game/Characters/Rift/S0/Ability_X/GameObject_Rift_X_Markers.GameObject_Rift_X_Markers_C",
                "anchored",
                FlagFields: ["Hidden", "IsPlacedInWorld"],
                PhaseFunctions: ["MulticastDeactivateRift"]),
            new("/Game/Characters/Rift/S0/Ability_X/WorldTargeting/Rift_TargetingForm_PC.Rift_TargetingForm_PC_C", "equipment"),
            new("/Game/Characters/Rift/S0/Ability_E/GameObject_Rift_E_SmokeZone.GameObject_Rift_E_SmokeZone_C", "anchored"),
            new("/Game/Characters/Rift/S0/Ability_E/GameObject_Rift_E_SmokeZone_Fake.GameObject_Rift_E_SmokeZone_Fake_C", "anchored"),
            new("/Game/Characters/Rift/S0/Ability_4/BlackHole/GameObject_Rift_4_BlackHole.GameObject_Rift_4_BlackHole_C", "anchored"),
            new("/Game/Characters/Rift/S0/Ability_Q/GameObject_Rift_Q_FlashBurst.GameObject_Rift_Q_FlashBurst_C", "anchored", FlagFields: ["Hidden"]),
            new("/Game/Characters/Rift/S0/Ability_X/WorldTargeting/GlobalWall/GameObject_Rift_X_GlobalWall.GameObject_Rift_X_GlobalWall_C", "anchored"),
            new("/Game/Characters/Cable/S0/Ability_E/Projectile_CableJam_InAir.Projectile_CableJam_InAir_C", "flight", 3),
            new("/Game/Characters/Cable/S0/Ability_E/GameObject_CableJamRoot.GameObject_CableJamRoot_C", "anchored"),
            new(
                "/Game/Characters/Cable/S0/Ability_E/GameObject_CableJam_CableDeployer_Precomputed.GameObject_CableJam_CableDeployer_Precomputed_C",
                "anchored",
                PhaseFunctions: ["EnableNodeCollision", "SolidifyCableEvent"],
                ParameterFunctions: ["MulticastInitialize"]),
            new(
                "/Game/Characters/Cable/S0/Ability_Q/GameObject_StealthingTrap_SoundSensor.GameObject_StealthingTrap_SoundSensor_C",
                "anchored",
                PhaseFunctions: ["MulticastDeployed", "MulticastBeginStealthTrap", "ReplDetectedValidTarget"]),
            new(
                "/Game/Characters/Cable/S0/Ability_Q/GameObject_SoundSensor_SweetSpotFissure.GameObject_SoundSensor_SweetSpotFissure_C",
                "anchored",
                PhaseFunctions: ["DetonateZone"]),
            new("/Game/Characters/Cable/S0/Ability_4/Projectile_Cable_4_NetToss.Projectile_Cable_4_NetToss_C", "flight", 3),
            new(
                "/Game/Characters/Cable/S0/Ability_4/Patch_Cable_4_NetToss.Patch_Cable_4_NetToss_C",
                "anchored",
                PhaseFunctions: ["BeginFadeOut"]),
            new(
                "/Game/Characters/Cable/S0/Ability_4/GameObject_Cable_4_RemovableNet.GameObject_Cable_4_RemovableNet_C",
                "anchored",
                ReferenceFields: ["Target", "AttachParent"]),
            new(
                "/Game/Characters/Cable/S0/Ability_X/Actor_FishingHook.Actor_FishingHook_C",
                "anchored",
                ReferenceFields: ["Mother Node", "Active Tether"],
                PhaseFunctions: ["Multicast Mother Node Spawned"],
                ParameterFunctions: ["Multicast Stop Collider"]),
            new(
                "/Game/Characters/Cable/S0/Ability_X/GameObject_FishingHook_CageSphere.GameObject_FishingHook_CageSphere_C",
                "anchored",
                ParameterFunctions: ["StartRescueMission"]),
            new(
                "/Game/Characters/Cable/S0/Ability_X/GameObject_FishingHook_BouncingTrajectoryWarning.GameObject_FishingHook_BouncingTrajectoryWarning_C",
                "anchored",
                ParameterFunctions: ["Multicast Initialize Segment"]),
            new(
                "/Game/Characters/Cable/S0/Ability_X/GameObject_Spline.GameObject_Spline_C",
                "anchored",
                ParameterFunctions: ["Multicast_InitializeSpline"]),
            new(
                "/Game/Characters/Smonk/S0/Ability_4/ReactiveArmor/Ability_Smonk_BFArmor_Reactive.Ability_Smonk_BFArmor_Reactive_C",
                "equipment",
                ReferenceFields: ["CreatedByCharacter", "AttachParent"],
                FlagFields: ["InPersistentData"],
                PhaseFunctions: ["MulticastOnItemMovedToPersistentData"],
                EffectPrefixes: ["FXC_Smonk"],
                EffectPathProof: true),
            new("/Game/Characters/Grenadier/S0/Ability_E/Projectile_Grenadier_E_SuppressionBlade.Projectile_Grenadier_E_SuppressionBlade_C", "flight", 3),
            new(KayoPulse, "anchored"),
            new("/Game/Characters/Grenadier/S0/Ability_Q/Projectile_Grenadier_Q_SemtexBasic.Projectile_Grenadier_Q_SemtexBasic_C", "flight", 3),
            new("/Game/Characters/Grenadier/S0/Ability_4/Projectile_C_Grenadier_Flash.Projectile_C_Grenadier_Flash_C", "flight"),
            new("/Game/Characters/Grenadier/S0/Ability_4/Projectile_C_Grenadier_Flash_Underhand.Projectile_C_Grenadier_Flash_Underhand_C", "flight"),
            new("/Game/Characters/Phoenix/S0/Ability_E/Production/Projectile_Phoenix_E_FlareCurve_Synced_Left.Projectile_Phoenix_E_FlareCurve_Synced_Left_C", "flight"),
            new("/Game/Characters/Phoenix/S0/Ability_E/Production/Projectile_Phoenix_E_FlareCurve_Synced_Right.Projectile_Phoenix_E_FlareCurve_Synced_Right_C", "flight"),
            new("/Game/Characters/Stealth/S0/Ability_Q/Projectile_Stealth_Q_BounceFlash.Projectile_Stealth_Q_BounceFlash_C", "flight"),
            new("/Game/Characters/Paprika/S0/Ability_Q/Projectile_Paprika_Q_RedirectFlash.Projectile_Paprika_Q_RedirectFlash_C", "flight"),
            new("/Game/Characters/Paprika/S0/Ability_Q/Projectile_Paprika_Q_RedirectFlash_Underhand.Projectile_Paprika_Q_RedirectFlash_Underhand_C", "flight"),
            new("/Game/Characters/Hunter/S0/Ability_Q/Projectile_Hunter_Q_RevealBolt.Projectile_Hunter_Q_RevealBolt_C", "flight"),
            new("/Game/Characters/Hunter/S0/Ability_4/Projectile_Hunter_4_ExplosiveBolt.Projectile_Hunter_4_ExplosiveBolt_C", "flight", 3),
            new("/Game/Characters/Smonk/S0/Ability_Q/DebuffKnife/DecayLauncher/Projectile_Smonk_DecayNade.Projectile_Smonk_DecayNade_C", "flight", 3)
        };

        // The first of the single additions after the inline list. Its EffectPaths holds one name,
        // and EffectPathProof is not set.
        profiles.Add(new(
            MeddleExplosion,
            "anchored",
            EffectPaths: ["FXC_SmonkDeception_C"]));

        // Added as a plain "flight" entry with no trailing 3, unlike the cage trap projectile
        // added on the next line.
        profiles.Add(new("/Game/Characters/Deadeye/S0/Ability_4/Projectile_Deadeye_4_Trap_Dart.Projectile_Deadeye_4_Trap_Dart_C", "flight"));
        // Uses the positional 3 like the inline Cable and Grenadier projectiles above.
        profiles.Add(new("/Game/Characters/Gumshoe/S0/Ability_Q/Projectile_Gumshoe_Q_CageTrap.Projectile_Gumshoe_Q_CageTrap_C", "flight", 3));
        // Carries eight Ability_4 effect names, and EffectPathProof is not set, as with the other
        // Gumshoe objects added here.
        profiles.Add(new(
            Tripwire,
            "anchored",
            EffectPaths:
            [
                "FXC_Gumshoe_4_ChainActor_C",
                "FXC_Gumshoe_4_ChainActor_Secondary_C",
                "FXC_Gumshoe_4_TrapTriggeredFeedback_C",
                "FXC_Gumshoe_4_ConcussZap_C",
                "FXC_Gumshoe_4_ConcussReveal_C",
                "FXC_Gumshoe_4_Tripwire_Zap_C",
                "FXC_Gumshoe_4_TriggeredIcon_C",
                "FXC_Gumshoe_4_RearmAudio_C"
            ]));
        // Placed right after Tripwire, so the two wire entries sit next to each other in Current.
        profiles.Add(new(SecondWire, "anchored"));
        // The decoy pawn's four effect entries are package paths ending at the FXC asset name,
        // without a .Name_C class part, and EffectPathProof is set.
        profiles.Add(new(
            YoruDecoyPawn,
            "pawn",
            EffectPaths:
            [
                "/Game/Characters/Stealth/S0/Ability_4/FXC_Stealth_4_Decoy_Cast",
                "/Game/Characters/Stealth/S0/Ability_4/FXC_Stealth_4_CloneFlashCharging",
                "/Game/Characters/Stealth/S0/Ability_4/FXC_Stealth_4_FlashExplosion",
                "/Game/Characters/Stealth/S0/Ability_4/FXC_Stealth_4_Blinded"
            ],
            EffectPathProof: true));
        // The trap object carries two effect names, a hit confirm and a slowed effect, and
        // EffectPathProof is not set.
        profiles.Add(new(
            "/Game/Characters/Deadeye/S0/Ability_4/GameObject_Deadeye_E_Trap.GameObject_Deadeye_E_Trap_C",
            "anchored",
            EffectPaths: ["FXC_Deadeye_4_HitConfirm_C", "FXC_Deadeye_4_Trap_Slowed_C"]));
        // The cage object lists four effect names covering reveal, inside-cage, tag and pickup,
        // and EffectPathProof is not set.
        profiles.Add(new(
            "/Game/Characters/Gumshoe/S0/Ability_Q/GameObject_Gumshoe_Q_CageTrap.GameObject_Gumshoe_Q_CageTrap_C",
            "anchored",
            EffectPaths:
            [
                "FXC_Gumshoe_Q_CageTrap_Reveal_C",
                "FXC_Gumshoe_Q_InsideCage_C",
                "FXC_Gumshoe_Q_CageTrap_Tag_C",
                "FXC_Gumshoe_Q_CageTrap_Pickup_C"
            ]));
        // The cage zone is a separate bare "anchored" entry following the cage object.
        profiles.Add(new("/Game/Characters/Gumshoe/S0/Ability_Q/Zone_Gumshoe_Q_Cage.Zone_Gumshoe_Q_Cage_C", "anchored"));

        // A Pawn asset bound as "anchored", not "pawn". It carries ten camera and dart effect
        // names and the flag fields Possessed and IsDeployed.
        profiles.Add(new(
            "/Game/Characters/Gumshoe/S0/Ability_E/Pawn_Gumshoe_E_PossessableCamera.Pawn_Gumshoe_E_PossessableCamera_C",
            "anchored",
            EffectPaths:
            [
                "FXC_Gumshoe_E_Camera_Active_C",
                "FXC_Gumshoe_E_PossessCamera_C",
                "FXC_Gumshoe_E_Camera_Recover_C",
                "FXC_Gumshoe_E_BeingWatched_C",
                "FXC_Gumshoe_E_DartFire_C",
                "FXC_Gumshoe_DartCooldownTimer_C",
                "FXC_Gumshoe_E_RevealLocation_C",
                "FXC_Gumshoe_E_Dart_HitConfirm_C",
                "FXC_Gumshoe_E_StartDartRemove_C",
                "FXC_Gumshoe_E_DartRemoveComplete_C"
            ],
            FlagFields: ["Possessed", "IsDeployed"]));
        // The tracking dart projectile is a plain "flight" entry with no trailing 3.
        profiles.Add(new("/Game/Characters/Gumshoe/S0/Ability_E/Projectile_Gumshoe_E_CameraTrackingDart.Projectile_Gumshoe_E_CameraTrackingDart_C", "flight"));
        // The removable dart object names Target as its only reference field, as the drone reveal
        // dart in ControlledProfiles does.
        profiles.Add(new(
            "/Game/Characters/Gumshoe/S0/Ability_E/GameObject_RemovableObject_GumshoeTrackingDart.GameObject_RemovableObject_GumshoeTrackingDart_C",
            "anchored",
            ReferenceFields: ["Target"]));
        // The camera dart ability names CreatedByCharacter and AttachParent but carries neither
        // the InPersistentData flag nor a phase function.
        profiles.Add(new(
            "/Game/Characters/Gumshoe/S0/Ability_E/Ability_Gumshoe_E_Camera_Dart.Ability_Gumshoe_E_Camera_Dart_C",
            "equipment",
            ReferenceFields: ["CreatedByCharacter", "AttachParent"]));

        // From here each of the thirty group arrays declared above is appended exactly once,
        // SmokeProfiles first. A new group array has to be appended here as well, or its entries
        // never reach Current.
        profiles.AddRange(SmokeProfiles);
        // AddRange copies the array's element references into the list, so Current and
        // CashewProfiles hold the same binding objects in separate arrays.
        profiles.AddRange(CashewProfiles);
        profiles.AddRange(NoxProfiles);
        profiles.AddRange(SeekerProfiles);
        profiles.AddRange(BreachProfiles);
        profiles.AddRange(SargeProfiles);
        profiles.AddRange(DeadeyeProfiles);
        profiles.AddRange(CypherProfiles);
        profiles.AddRange(FadeProfiles);
        profiles.AddRange(GekkoProfiles);
        profiles.AddRange(HushProfiles);
        profiles.AddRange(MiksProfiles);
        profiles.AddRange(NeonProfiles);
        profiles.AddRange(OmenProfiles);
        profiles.AddRange(PhoenixProfiles);
        profiles.AddRange(RazeProfiles);
        profiles.AddRange(SageProfiles);
        profiles.AddRange(YoruProfiles);
        profiles.AddRange(IsoProfiles);
        profiles.AddRange(JettProfiles);
        profiles.AddRange(KayoProfiles);
        // WaylayProfiles holds the Terra constants; the name here must match the array name, not
        // the constant prefix.
        profiles.AddRange(WaylayProfiles);
        // VetoProfiles likewise holds the Pine constants.
        profiles.AddRange(VetoProfiles);
        // The object, nearsight, eye, status, controlled, flash source and deployable groups come
        // after all the kit groups and are copied in that order.
        profiles.AddRange(ObjectProfiles);
        profiles.AddRange(NearsightProfiles);
        profiles.AddRange(EyeProfiles);
        profiles.AddRange(StatusProfiles);
        profiles.AddRange(ControlledProfiles);
        profiles.AddRange(FlashSourceProfiles);
        // DeployableProfiles is appended last, so its entries occupy the tail of Current.
        profiles.AddRange(DeployableProfiles);

        // ToArray returns a new array sized to the list's count. Later writes to any group array's
        // slots therefore do not change which binding sits in a slot of Current.
        return profiles.ToArray();
    }
}
