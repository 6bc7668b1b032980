/// <summary>
/// A pony's stats, as indices into the stat arrays (health, power, projectiles).
/// </summary>
public enum ePocketPonyStats
{
    QUALITY_HP,
    QUALITY_POWER,
    QUALITY_PROJECTILES
}
