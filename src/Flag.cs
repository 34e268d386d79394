/// <summary>
/// The flags a clan can choose; each name must match a FlagType name in FlagsManager.allFlags.
/// </summary>
public enum Flag
{
    Dragon,
    Shield,
    Sword,
    Crown,
    Star
}
