/// <summary>
/// Three master dragons with default values 0, 1 and 2.
/// </summary>
public enum MasterDragon
{
    Sun,
    Moon,
    Rainbow
}
