/*
 * One of Purgo's builder bots. While building it remembers the map, the structure type and level
 * it builds and when that build completes. It is saved as "map|type|level|completeDate" (the date
 * in round-trip "O" form; an idle bot has an empty map), so it is never empty and never contains
 * the "," that separates bots in the saved "bBots" string.
 */
using System;
using System.Globalization;

public class BuilderBot {

	public bool isBuilding;
	public string map;
	public string structureType;
	public string structureLevel;
	public DateTime completeDate;

	public BuilderBot(string dbString) {
		string[] args = (dbString ?? string.Empty).Split('|');
		if (args.Length == 4 && args[0].Length > 0) {
			SetBuilderBot(args[0], args[1], args[2], DateTime.Parse(args[3], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime());
		} else {
			ResetBot();
		}
	}

	public void SetBuilderBot(string map, string structureType, string structureLevel, DateTime completeDate) {
		isBuilding = true;
		this.map = map;
		this.structureType = structureType;
		this.structureLevel = structureLevel;
		this.completeDate = completeDate;
	}

	public void ResetBot() {
		isBuilding = false;
		map = string.Empty;
		structureType = string.Empty;
		structureLevel = string.Empty;
		completeDate = DateTime.MinValue;
	}

	public string ToDBString() {
		return map + "|" + structureType + "|" + structureLevel + "|" + completeDate.ToString("O", CultureInfo.InvariantCulture);
	}
}
