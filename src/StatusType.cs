/// <summary>
/// Five stat kinds, numbered 0 to 4 in declared order.
/// </summary>
public enum StatusType
{
	Health,
	AttackPower,
	Range,
	Speed,
	HealthRegen
}
