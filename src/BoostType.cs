/// <summary>
/// TrainingCampManager.boostsIcons is indexed by these values, so the icons follow this order.
/// </summary>
public enum BoostType
{
    Damage,
    Health,
    AttackSpeed,
    Healing
}
