/// <summary>
/// Eight spell kinds; with no explicit values, Fire is 0 through Skeletal 7.
/// </summary>
public enum SpellType
{
    Fire,
    Shield,
    Wall,
    BlackHole,
    Hypernova,
    Rainbow,
    Shrink,
    Skeletal
}
