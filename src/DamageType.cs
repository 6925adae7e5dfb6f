/// <summary>
/// Fifteen kinds numbered 0 to 14 without gaps; the default is Scripted.
/// </summary>
public enum DamageType : int {
    Scripted = 0,
    Melee = 1,
    Parasite = 2,
    Spore = 3,
    Fire = 4,
    TractorBeam = 5,
    Electric = 6,
    Repulsor = 7,
    LifeActivation = 8,
    Vacuum = 9,
    MindSwapControl = 10,
    MindSwapFinish = 11,
    Suicide = 12,
    Fear = 13,
    Spawn = 14,
}
