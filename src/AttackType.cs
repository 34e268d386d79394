/// <summary>
/// Three attack kinds with default values 0 to 2, Near first.
/// </summary>
public enum AttackType
{
    Near,
    Range,
    Healer
}
