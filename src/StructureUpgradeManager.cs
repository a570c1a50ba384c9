using System.Collections.Generic;
using UnityEngine;

public class StructureUpgrade
{
	public string type;
	public string level;
	public int cost;
	public int buildTime;
	public int capacity;
	public int generates;
	public float range;
	public int attack;
	public int health;
	public bool showBase;
	public float rechargeTime;
	public int caps;
	public float attackSlowsEnemies;
	public bool nearWater;
	public string energyType;
	public float explodeAmount;
	public string special;
	public string description;
	public StructureUpgrade (string type,
	                         string level,
	                         int cost,
	                         int buildTime,
	                         int capacity,
	                         int generates,
	                         float range,
	                         int attack,
	                         int health,
	                         bool showBase,
	                         float rechargeTime,
	                         int caps,
	                         float attackSlowsEnemies,
	                         bool nearWater,
	                         string energyType,
	                         float explodeAmount,
	                         string special,
							 string description)
	{
		this.type = type;
		this.level = level;
		this.cost = cost;
		this.buildTime = buildTime;
		this.capacity = capacity;
		this.generates = generates;
		this.range = range;
		this.attack = attack;
		this.health = health;
		this.showBase = showBase;
		this.rechargeTime = rechargeTime;
		this.caps = caps;
		this.attackSlowsEnemies = attackSlowsEnemies;
		this.nearWater = nearWater;
		this.energyType = energyType;
		this.explodeAmount = explodeAmount;
		this.special = special;
		this.description = description;
	}
}

public class StructureUpgradeManager {
	public Dictionary<string, StructureUpgrade> dictionary;
	public int maxCaps;
	public int maxCapacity;
	public int maxAttack;
	public int maxGenerates;
	public int maxHealth;
	public float maxRange;

	public StructureUpgradeManager() {
		dictionary = CreateUpgradeDictionary();
		foreach (KeyValuePair<string,StructureUpgrade> entry in dictionary) {
			if (maxCaps < entry.Value.caps) {
				maxCaps = entry.Value.caps;
			}
			if (maxCapacity < entry.Value.capacity) {
				maxCapacity = entry.Value.capacity;
			}
			if (maxAttack < entry.Value.attack) {
				maxAttack = entry.Value.attack;
			}
			if (maxGenerates < entry.Value.generates) {
				maxGenerates = entry.Value.generates;
			}
			if (maxHealth < entry.Value.health) {
				maxHealth = entry.Value.health;
			}
			if (maxRange < entry.Value.range) {
				maxRange = entry.Value.range;
			}
		}
	}

	public Dictionary<string,StructureUpgrade> CreateUpgradeDictionary(){
		Dictionary<string, StructureUpgrade> upgradeDict = new Dictionary<string, StructureUpgrade>();
		
		// SOLAR FIELDS
		upgradeDict.Add ("solarField1", new StructureUpgrade(
					"solarField",
					"1",
					2550,		// cost
					90,		// build time
					0,		// capacity
					225,		// generates
					0,		// range
					0,		// attack
					1800,	// health
					false,	// showBase
					0,		// recharge
					0,		// caps
					0,		// slow
					false,	// nearWater
					"solar",
					0,
					"",
					"Solar Fields use the sun to generate energy."));
		upgradeDict.Add ("solarField2", new StructureUpgrade(
					"solarField",
					"2",
					800,		// cost
					180,		// build time
					0,		// capacity
					325,		// generates
					0,		// range
					0,		// attack
					2400,	// health
					false,	// showBase
					0,		// recharge
					0,		// caps
					0,		// slow
					false,	// nearWater
					"solar",
					0,
					"",
					"Increases the amount of energy generated per hour and increases structure health."));
		upgradeDict.Add ("solarField3A", new StructureUpgrade(
					"solarField",
					"3A",
					850,		// cost
					480,		// build time
					0,		// capacity
					425,		// generates
					0,		// range
					0,		// attack
					2900,	// health
					false,	// showBase
					0,		// recharge
					0,		// caps
					0,		// slow
					false,	// nearWater
					"solar",
					0,
					"",
					"Further increases the amount of energy generated per hour and increases structure health."));
		upgradeDict.Add ("solarField3B", new StructureUpgrade(
					"solarField",
					"3B",
					450,		// cost
					480,		// build time
					0,		// capacity
					325,		// generates
					0,		// range
					0,		// attack
					2600,	// health
					false,	// showBase
					0,		// recharge
					0,		// caps
					0,		// slow
					false,	// nearWater
					"solar",
					50,
					"Explodes dealing 50 damage to nearby targets.",
					"Adds traps inside the solar field that detonate when the solar field is destroyed."));

		// SOLAR TURRETS
		upgradeDict.Add ("solarTurret1", new StructureUpgrade(
			"solarTurret",
			"1",
			2500,	// cost
			60,		// build time
			0,		// capacity
			0,		// generates
			3.0f,	// range
			55,		// attack
			2000,	// health
			true,	// showBase
			1.2f,	// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"solar",
			0,
			"",
			"Solar Turrets use solar energy to power a photon cannon."));
		upgradeDict.Add ("solarTurret2", new StructureUpgrade(
			"solarTurret",
			"2",
			950,	// cost
			120,		// build time
			0,		// capacity
			0,		// generates
			3.1f,	// range
			65,		// attack
			2950,	// health
			true,	// showBase
			1f,	// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"solar",
			0,
			"",
			"Increases structure health, range and attack power."));
		upgradeDict.Add ("solarTurret3A", new StructureUpgrade(
			"solarTurret",
			"3A",
			750,	// cost
			285,		// build time
			0,		// capacity
			0,		// generates
			3.2f,	// range
			75,		// attack
			3575,	// health
			true,	// showBase
			0.9f,	// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"solar",
			0,
			"",
			"Further increases structure health, range and attack power."));
		upgradeDict.Add ("solarTurret3B", new StructureUpgrade(
			"solarTurret",
			"3B",
			700,	// cost
			315,		// build time
			0,		// capacity
			0,		// generates
			3.15f,	// range
			75,		// attack
			3200,	// health
			true,	// showBase
			3.5f,	// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"solar",
			30,
			"Shells explode dealing 30 extra damage to nearby targets.",
			"Bolts fired from this turret explode on impact, dealing splash damage. Increases structure health."));

		// BATTERIES
		upgradeDict.Add ("battery1", new StructureUpgrade(
			"battery",
			"1",
			3500,	// cost
			120,		// build time
			1000,	// capacity
			0,		// generates
			0,		// range
			0,		// attack
			3500,	// health
			true,	// showBase
			0,		// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"",
			0,
			"",
			"Batteries allow you to store energy generated from other structures."));
		upgradeDict.Add ("battery2", new StructureUpgrade(
			"battery",
			"2",
			1500,	// cost
			360,		// build time
			1800,	// capacity
			0,		// generates
			0,		// range
			0,		// attack
			4800,	// health
			true,	// showBase
			0,		// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"",
			0,
			"",
			"Increases the storage capacity of the battery."));
		upgradeDict.Add ("battery3A", new StructureUpgrade(
			"battery",
			"3A",
			1350,	// cost
			700,		// build time
			2500,	// capacity
			0,		// generates
			0,		// range
			0,		// attack
			6000,	// health
			false,	// showBase
			0,		// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"",
			0,
			"",
			"Further increases the storage capacity of the battery."));
		upgradeDict.Add ("battery3B", new StructureUpgrade(
			"battery",
			"3B",
			1150,	// cost
			450,		// build time
			2000,	// capacity
			0,		// generates
			0,		// range
			0,		// attack
			5200,	// health
			true,	// showBase
			0,		// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"",
			75,
			"Explodes dealing 75 damage to nearby targets.",
			"Adds traps inside the batteries that detonate when the battery is destroyed."));
		
		// CONNECTORS
		upgradeDict.Add ("connector1", new StructureUpgrade(
			"connector",
			"1",
			1100,	// cost
			10,		// build time
			0,		// capacity
			0,		// generates
			0,		// range
			0,		// attack
			200,		// health
			false,	// showBase
			0,		// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"",
			0,
			"",
			"Connectors allow you to...connect...structures together, so energy can flow freely between them."));
		upgradeDict.Add ("connector2", new StructureUpgrade(
			"connector",
			"2",
			150,	// cost
			45,		// build time
			0,		// capacity
			0,		// generates
			0,		// range
			0,		// attack
			350,		// health
			false,	// showBase
			0,		// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"",
			0,
			"",
			"Increases connector health."));
		upgradeDict.Add ("connector3A", new StructureUpgrade(
			"connector",
			"3A",
			150,	// cost
			90,		// build time
			0,		// capacity
			0,		// generates
			0,		// range
			0,		// attack
			750,		// health
			false,	// showBase
			0,		// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"",
			0,
			"",
			"Further increases connector health."));
		upgradeDict.Add ("connector3B", new StructureUpgrade(
			"connector",
			"3B",
			175,	// cost
			90,		// build time
			0,		// capacity
			0,		// generates
			0,		// range
			0,		// attack
			425,		// health
			false,	// showBase
			0,		// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"",
			25,
			"Explodes dealing 25 damage to nearby targets.",
			"Adds trap to connector that detonates when the connector is destroyed."));
		
		// BAMBOO FIELDS
		upgradeDict.Add ("bambooField1", new StructureUpgrade(
			"bambooField",
			"1",
			750,	// cost
			45,		// build time
			50,		// capacity
			75,		// generates
			0,		// range
			0,		// attack
			1400,	// health
			false,	// showBase
			0,		// recharge
			1,		// caps
			0,		// slow
			false,	// nearWater
			"bio",
			0,
			"",
			"Bamboo Fields absorb carbon from CO2 in the air. Once grown, they can be harvested for biofuel energy. Bamboo Fields cannot connect structures together."));
		upgradeDict.Add ("bambooField2", new StructureUpgrade(
			"bambooField",
			"2",
			250,	// cost
			90,		// build time
			150,		// capacity
			75,		// generates
			0,		// range
			0,		// attack
			1850,	// health
			false,	// showBase
			0,		// recharge
			2,		// caps
			0,		// slow
			false,	// nearWater
			"bio",
			0,
			"",
			"Increases the density of the forest, so that a field can hold more energy."));
		upgradeDict.Add ("bambooField3A", new StructureUpgrade(
			"bambooField",
			"3A",
			350,	// cost
			240,		// build time
			300,		// capacity
			75,		// generates
			0,		// range
			0,		// attack
			2300,	// health
			false,	// showBase
			0,		// recharge
			4,		// caps
			0,		// slow
			false,	// nearWater
			"bio",
			0,
			"",
			"Further increases the density of the forest, so that a field can hold even more energy."));
		upgradeDict.Add ("bambooField3B", new StructureUpgrade(
			"bambooField",
			"3B",
			400,	// cost
			255,		// build time
			150,		// capacity
			150,		// generates
			0,		// range
			0,		// attack
			2000,	// health
			false,	// showBase
			0,		// recharge
			4,		// caps
			0,		// slow
			false,	// nearWater
			"bio",
			0,
			"",
			"Speeds up the growth rate of the field, producing more energy per hour."));
		
		// CSP TOWERS
		upgradeDict.Add ("cspTower1", new StructureUpgrade(
			"cspTower",
			"1",
			4250,	// cost
			150,		// build time
			0,		// capacity
			275,		// generates
			3.3f,		// range
			20,		// attack
			2700,	// health
			false,	// showBase
			1.5f,		// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"solar",
			0,
			"",
			"Concentrated Solar Power (CSP) Towers use a field of mirrors to reflect the sun's energy to a focal point. This energy is redirected into a targeted beam that incinerates enemies."));
		upgradeDict.Add ("cspTower2", new StructureUpgrade(
			"cspTower",
			"2",
			1200,	// cost
			260,		// build time
			0,		// capacity
			355,		// generates
			3.4f,		// range
			30,		// attack
			4000,	// health
			false,	// showBase
			1.3f,		// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"solar",
			0,
			"",
			"Upgrades the mirrors and focal point, increasing production, health, and attack power."));
		upgradeDict.Add ("cspTower3A", new StructureUpgrade(
			"cspTower",
			"3A",
			1300,	// cost
			560,		// build time
			0,		// capacity
			465,		// generates
			3.5f,		// range
			30,		// attack
			5200,	// health
			false,	// showBase
			1.2f,		// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"solar",
			0,
			"",
			"Adds more mirrors to increase production even further."));
		upgradeDict.Add ("cspTower3B", new StructureUpgrade(
			"cspTower",
			"3B",
			1100,	// cost
			455,		// build time
			0,		// capacity
			355,		// generates
			3.45f,		// range
			40,		// attack
			4850,	// health
			false,	// showBase
			1.1f,		// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"solar",
			0,
			"",
			"Upgrades the focal point of the tower, delivering more damage to enemies."));

		// WIND TURBINES
		upgradeDict.Add ("windTurbine1", new StructureUpgrade(
			"windTurbine",
			"1",
			2800,	// cost
			80,		// build time
			0,		// capacity
			175,		// generates
			0.5f,		// range
			15,		// attack
			1200,	// health
			false,	// showBase
			0.5f,		// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"wind",
			0,
			"",
			"Turbines use the wind to produce energy...and slice enemies with blades."));
		upgradeDict.Add ("windTurbine2", new StructureUpgrade(
			"windTurbine",
			"2",
			1200,	// cost
			190,		// build time
			0,		// capacity
			275,		// generates
			0.5f,		// range
			30,		// attack
			2000,	// health
			false,	// showBase
			0.5f,		// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"wind",
			0,
			"",
			"Upgraded blades mean more energy production and more slicing power."));
		upgradeDict.Add ("windTurbine3A", new StructureUpgrade(
			"windTurbine",
			"3A",
			1100,	// cost
			385,		// build time
			0,		// capacity
			385,		// generates
			0.5f,		// range
			30,		// attack
			2800,	// health
			false,	// showBase
			0.5f,		// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"wind,solar",
			0,
			"",
			"Adds solar panels to blades, producing even more power."));
		upgradeDict.Add ("windTurbine3B", new StructureUpgrade(
			"windTurbine",
			"3B",
			750,	// cost
			365,		// build time
			0,		// capacity
			275,		// generates
			0.5f,		// range
			45,		// attack
			2600,	// health
			false,	// showBase
			0.5f,		// recharge
			0,		// caps
			0,		// slow
			false,	// nearWater
			"wind",
			0,
			"",
			"Modifies blades to increases attack power."));

		// GEOTHERMAL FIELD
		upgradeDict.Add ("geothermalField1", new StructureUpgrade(
			"geothermalField",
			"1",
			3800,	// cost
			80,		// build time
			0,		// capacity
			280,		// generates
			0.5f,		// range
			0,		// attack
			2100,	// health
			false,	// showBase
			1.0f,		// recharge
			0,		// caps
			-0.45f,		// slow
			false,	// nearWater
			"geo",
			0,
			"Slows all enemies within range by 25%.",
			"Uses geothermal energy to produce steam that slows enemies within the field"));
		upgradeDict.Add ("geothermalField2", new StructureUpgrade(
			"geothermalField",
			"2",
			1400,	// cost
			190,		// build time
			0,		// capacity
			360,		// generates
			0.5f,		// range
			0,		// attack
			3600,	// health
			false,	// showBase
			1.0f,		// recharge
			0,		// caps
			-0.65f,		// slow
			false,	// nearWater
			"geo",
			0,
			"Slows all enemies within range by 45%.",
			"Adds coils to the plants, improving energy generation and slowing power."));
		upgradeDict.Add ("geothermalField3A", new StructureUpgrade(
			"geothermalField",
			"3A",
			1300,	// cost
			385,		// build time
			0,		// capacity
			475,		// generates
			0.5f,		// range
			0,		// attack
			4800,	// health
			false,	// showBase
			1.0f,		// recharge
			0,		// caps
			-0.65f,		// slow
			false,	// nearWater
			"geo",
			0,
			"Slows all enemies within range by 45%.",
			"Adds even more coils to the field, improving energy generation"));
		upgradeDict.Add ("geothermalField3B", new StructureUpgrade(
			"geothermalField",
			"3B",
			1500,	// cost
			365,		// build time
			0,		// capacity
			360,		// generates
			0.5f,		// range
			20,		// attack
			3850,	// health
			false,	// showBase
			1.0f,		// recharge
			0,		// caps
			-0.85f,		// slow
			false,	// nearWater
			"geo",
			0,
			"Slows all enemies within range by 65%.",
			"High pressure steam slows enemies even further, and damages them over time."));

		return upgradeDict;
	}
}
