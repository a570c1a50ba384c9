/*
 * Turbine whose spinning blades deal contact damage. All three blade colliders take the level's
 * attack value, and the turret sprite spins at spinRate degrees per second about Y, with the rate
 * set by the game phase.
 */
using UnityEngine;

public class S_WindTurbine : StructureClass
{
	public DamageByContact topCollider;
	public DamageByContact leftCollider;
	public DamageByContact rightCollider;

	float spinRate = 160f;

    public override void Awake()
    {
        base.Awake();
		canAttack = true;
    }

	public override void Update()
	{
		base.Update();
		//rotate the turret sprite.
		turretSpriteOutlineRend.gameObject.transform.parent.Rotate(0f, Time.deltaTime * spinRate, 0f);
	}

	public override void SimulationUnderwayUpdate()
	{
		base.SimulationUnderwayUpdate();
		spinRate = 160f; //reset the spin rate
	}

	public override void BuildModeUpdate()
	{
		base.BuildModeUpdate();
        if (!broken)
        {
			// In build mode the blades spin only while the turbine is intact, and under
			// construction they stop.
			spinRate = 160f;
        } else {
			spinRate = 0f;
		}
	}

	public override void UnderConstructionUpdate()
	{
		base.UnderConstructionUpdate();
		spinRate = 0f;
	}

	public override void SetLevelTo(StructureUpgrade su)
	{
		base.SetLevelTo(su);
		SetBladeAttackPower(su.attack);
	}

	public void SetBladeAttackPower(float power) {
		topCollider.damageAmount = power;
		leftCollider.damageAmount = power;
		rightCollider.damageAmount = power;
	}

    public override void SetImage() {
        base.SetImage();
        topCollider.transform.parent.gameObject.SetActive(!broken);
    }
}
