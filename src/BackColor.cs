/// <summary>
/// Clan background colours; each name must match a SpriteColor in DragonsUnionManager.allColors.
/// Names containing "Premium" are left out of the selectors. "Normal" is the default colour.
/// </summary>
public enum BackColor
{
    Normal,
    Red,
    Blue,
    Green,
    PremiumGold
}
