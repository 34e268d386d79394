/// <summary>
/// What a supply drop gives. BuildingMenu shows the reward canvases in this order.
/// </summary>
public enum RewardType
{
    Money,
    Gems,
    TimeBonus,
    Empty,
    Builder
}
