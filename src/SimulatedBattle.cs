/// <summary>
/// Serializable record of one battle's enemy and both sides' remaining health.
/// </summary>
[System.Serializable]
public class SimulatedBattle
{
	public string enemy;
	public int remainingHealth;
	public int enemyRemainingHealth;
}
