/*
 * Values of the enemy animator's int parameter "state".
 */
public enum EnemyAnimationStates {
	Idle = 0,
	Running = 1,
	Attacking = 2
}
