// Rules carried by the project classes: health and death, SPARQ prices, time texts, grid JSON, SimpleJSON.
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class RulesTests
{
	// A structure whose own engine callbacks do nothing; it counts BreakStructure calls.
	class CountingStructure : StructureClass
	{
		/// <summary>
		/// Number of BreakStructure calls so far.
		/// </summary>
		public int breaks;
		public override void Awake() { }
		public override void Start() { }
		public override void Update() { }
		public override void BreakStructure() { breaks++; }
	}

	// ---- health and death ----

	[Fact]
	public void StructureBreaksOnceAtZeroHealthAndHealFullRestores()
	{
		Engine.Reset();
		var go = new GameObject("structure");
		var sc = go.AddComponent<CountingStructure>();
		var hs = go.AddComponent<HealthScript>();
		hs.maxHealth = 100;
		// HealFull sets currentHealth to maxHealth, so the hits below start from 100.
		hs.HealFull();

		hs.TakeDamage(60);
		Assert.Equal(40f, hs.currentHealth);
		Assert.Equal(0, sc.breaks);
		// 40 − 60 would leave −20; the asserts show health stops at 0 and the structure breaks
		// once, and a third hit on the dead structure does not break it again.
		hs.TakeDamage(60);
		hs.TakeDamage(60);
		Assert.Equal(1, sc.breaks);
		Assert.True(hs.isDead);
		Assert.Equal(0f, hs.currentHealth);

		// HealFull also clears isDead, so the next lethal hit breaks the structure a second time.
		hs.HealFull();
		Assert.False(hs.isDead);
		Assert.Equal(100f, hs.currentHealth);
		hs.TakeDamage(100);
		Assert.Equal(2, sc.breaks);
	}

	[Fact]
	public void EnemyDiesOnceAtZeroHealthAndIsRemoved()
	{
		Engine.Reset();
		var gcGo = new GameObject("GameController");
		gcGo.tag = "GameController";
		var gc = gcGo.AddComponent<GameController>();
		gc.enemiesUsedDictionary["grunt"] = new EnemiesUsedDTO { type = "grunt" };
		new GameObject("audio").AddComponent<AudioManager>().soundFx = false;

		var enemyGo = new GameObject("grunt");
		var hs = enemyGo.AddComponent<HealthScript>();
		var ec = enemyGo.AddComponent<EnemyClass>();
		ec.type = "grunt";
		ec.healthScript = hs;
		hs.maxHealth = 50;
		hs.HealFull();
		gcGo.SetActive(false); // no GameController frames: its scene is not built here

		hs.TakeDamage(30);
		Assert.False(ec.isDead);
		// 50 − 30 leaves 20, so the second hit kills; the third does not count the death again, so
		// numDestroyed stays 1.
		hs.TakeDamage(30);
		hs.TakeDamage(30);
		Assert.True(ec.isDead);
		Assert.Equal(1, gc.enemiesUsedDictionary["grunt"].numDestroyed);
		Engine.Frame();
		// The enemy is destroyed at the frame, and Unity's overloaded == makes a destroyed object
		// compare equal to null.
		Assert.True(enemyGo == null);
	}

	// ---- SPARQ cost ----

	[Theory]
	[InlineData(0f, 0, 0)]
	[InlineData(100f, 0, 1)]
	[InlineData(101f, 0, 2)]
	[InlineData(0.5f, 0, 1)]
	[InlineData(-50f, -5, 0)]
	[InlineData(0f, 10, 1)]
	[InlineData(0f, 11, 2)]
	[InlineData(250f, 25, 6)]
	public void SparqCostOfMissingEnergyAndCredits(float energyShort, int creditShort, int expected)
	{
		// The cases fit one SPARQ per 100 energy short plus one per 10 credits short, each rounded
		// up, with amounts at or below zero costing nothing: 250 and 25 give 3 + 3 = 6, and 0.5
		// energy still costs 1.
		Assert.Equal(expected, Utils.CalculateSparqCost(energyShort, creditShort));
	}

	[Fact]
	public void SparqCostAddsBuildTimeLeft()
	{
		Assert.Equal(0, Utils.CalculateSparqCost(0f, 0, DateTime.UtcNow.AddMinutes(-5)));
		Assert.Equal(0, Utils.CalculateSparqCost(0f, 0, DateTime.MinValue));
		// Time left adds one SPARQ per two minutes, rounded up, while a past time or
		// DateTime.MinValue adds nothing: 90 minutes give 45, and 1 + 1 + 2 = 4 for the last case.
		Assert.Equal(45, Utils.CalculateSparqCost(0f, 0, DateTime.UtcNow.AddMinutes(90)));
		Assert.Equal(4, Utils.CalculateSparqCost(100f, 10, DateTime.UtcNow.AddMinutes(3)));
	}

	// ---- time formats ----

	[Theory]
	[InlineData(0L, "0s")]
	[InlineData(-5L, "0s")]
	[InlineData(42L, "42s")]
	[InlineData(310L, "5m 10s")]
	[InlineData(5400L, "1h 30m")]
	[InlineData(3600L, "1h 0m")]
	[InlineData(2 * 86400L + 3 * 3600 + 5, "2d 3h")]
	public void TimeRemainingFromSeconds(long seconds, string expected)
	{
		// Only the two largest units are shown, smaller ones are dropped (2d 3h 5s reads "2d 3h"),
		// and a negative count reads "0s".
		Assert.Equal(expected, Utils.FormatSecondsToTimeRemaining(seconds));
	}

	[Fact]
	public void TimeRemainingFromTimeSpan()
	{
		Assert.Equal("1h 30m", Utils.FormatSecondsToTimeRemaining(TimeSpan.FromMinutes(90)));
		// The fraction is cut off rather than rounded, so 59.9 seconds reads "59s".
		Assert.Equal("59s", Utils.FormatSecondsToTimeRemaining(TimeSpan.FromSeconds(59.9)));
		Assert.Equal("0s", Utils.FormatSecondsToTimeRemaining(TimeSpan.FromHours(-2)));
	}

	// ---- grid JSON round trip ----

	[Fact]
	public void GridJsonRoundTripsThroughLitJson()
	{
		// The extra ticks give the time sub-second precision, which must survive the round trip
		// exactly.
		var done = new DateTime(2031, 5, 6, 7, 8, 9, DateTimeKind.Utc).AddTicks(1234567);
		var grid = new GridsDynamoDTO {
			user_id = "abc01", user_name = "Q \"uote\" \\ back\nline", arn_endpoint = null, map = "01",
			under_attack = 1, under_attack_date = 1700000000, epoc_time = 1700000256, cloak_duration = 6, // GetJsonString casts these to float: multiples of 128 survive
			cloaked_until = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc), timestamp = new DateTime(2029, 12, 31, 23, 59, 59, DateTimeKind.Utc),
			structures = new List<StructureDynamoDTO> {
				new StructureDynamoDTO { type = "solarField", level = "2", x_position = 1.5f, z_position = -2.25f, energy_in_storage = 1234.5f, network = 3, health = 1800 },
				new StructureDynamoDTO { type = "battery", level = "1", x_position = 3, z_position = 1, energy_in_storage = 0, network = 1, health = 99.75f,
					upgradingTo = "2", upgradeNotificationID = "n-7", buildCompletedTime = done, upgradingBot = 1 }
			}
		};

		// The user name holds a quote, a backslash and a newline, so the string escapes are
		// checked; the null arn_endpoint must come back as null.
		var back = GridsDynamoDTO.JsonToGrid(grid.GetJsonString());

		Assert.Equal(grid.user_id, back.user_id);
		Assert.Equal(grid.user_name, back.user_name);
		Assert.Null(back.arn_endpoint);
		Assert.Equal(grid.map, back.map);
		Assert.Equal(grid.under_attack, back.under_attack);
		Assert.Equal(grid.under_attack_date, back.under_attack_date);
		Assert.Equal(grid.epoc_time, back.epoc_time);
		Assert.Equal(grid.cloak_duration, back.cloak_duration);
		Assert.Equal(grid.cloaked_until, back.cloaked_until);
		Assert.Equal(grid.timestamp, back.timestamp);
		Assert.Equal(2, back.structures.Count);
		for (int i = 0; i < 2; i++) {
			StructureDynamoDTO a = grid.structures[i], b = back.structures[i];
			// The fields of each structure are compared as tuples, so a single assert reports
			// every field.
			Assert.Equal((a.type, a.level, a.x_position, a.z_position, a.energy_in_storage, a.network, a.health),
				(b.type, b.level, b.x_position, b.z_position, b.energy_in_storage, b.network, b.health));
			Assert.Equal((a.upgradingTo, a.upgradeNotificationID, a.upgradingBot), (b.upgradingTo, b.upgradeNotificationID, b.upgradingBot));
		}
		Assert.Equal(done, back.structures[1].buildCompletedTime);
	}

	// ---- SimpleJSON ----

	[Fact]
	public void SimpleJsonParseIndexerAndWrite()
	{
		JSONNode node = JSON.Parse(" {\"a\":\"x\\\"y\\u0041\", \"n\": -5.5e1, \"b\":true, \"z\":null, \"o\":{\"k\":[1,2]}} ");
		Assert.Equal("x\"yA", (string)node["a"]);
		// Numbers and booleans read back as their source text, so the exponent form stays as
		// written.
		Assert.Equal("-5.5e1", (string)node["n"]);
		Assert.Equal("true", (string)node["b"]);
		// A JSON null and a missing key both cast to a null string.
		Assert.Null((string)node["z"]);
		Assert.Null((string)node["missing"]);
		// Casting an object node gives its compact JSON.
		Assert.Equal("{\"k\":[1,2]}", (string)node["o"]);

		node["q"] = "line\nquote\"";
		node["a"] = null;
		// Written without indent, then parsed back to check that the newline and quote in "q" and
		// the null in "a" survive.
		string json = node.ToJSON(0);
		Assert.EndsWith("}", json);
		JSONNode again = JSON.Parse(json);
		Assert.Equal("line\nquote\"", (string)again["q"]);
		Assert.Null((string)again["a"]);
		Assert.Equal("{}", JSON.Parse("{}").ToJSON(0));
	}

	[Theory]
	[InlineData("{bad")]
	[InlineData("{\"a\":1} x")]
	[InlineData("{\"a\":tru}")]
	[InlineData("")]
	[InlineData("{\"a\":\"open}")]
	public void SimpleJsonRejectsMalformedText(string text)
	{
		// The inputs are an unclosed object, trailing text, a misspelled literal, empty text and
		// an unterminated string; ThrowsAny also accepts subclasses of FormatException.
		Assert.ThrowsAny<FormatException>(() => JSON.Parse(text));
	}
}
