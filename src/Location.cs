/// <summary>
/// The regions a clan can choose; their names fill the location selectors.
/// </summary>
public enum Location
{
    International,
    Europe,
    NorthAmerica,
    SouthAmerica,
    Asia,
    Africa,
    Oceania
}
