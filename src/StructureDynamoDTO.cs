/*
 * Holds one structure's saved state and builds it into a JSON object string by hand, appending one
 * Utils.PropToJsonKeyPair result per field between literal braces. The upgrade fields upgradingTo,
 * upgradeNotificationID, buildCompletedTime and upgradingBot are written only while upgradingTo is
 * non-empty.
 */
using UnityEngine;
using System;

public class StructureDynamoDTO
{
	public string type;
	public string level;
	public float x_position;
	public float z_position;
	public float energy_in_storage;
	public int network;
	public float health;
	public string upgradingTo;
	public string upgradeNotificationID;
	public DateTime buildCompletedTime;
	public int upgradingBot;

	public StructureDynamoDTO() {}

	public string GetJsonString()
	{
		string json = "{";
		json += Utils.PropToJsonKeyPair("type", type, true, true);
		json += Utils.PropToJsonKeyPair("level", level, true, true);
		json += Utils.PropToJsonKeyPair("x_position", x_position, true, true);
		json += Utils.PropToJsonKeyPair("z_position", z_position, true, true);
		json += Utils.PropToJsonKeyPair("energy_in_storage", energy_in_storage, true, true);
		// network and upgradingBot are cast to float before being passed, so they go through
		// whatever overload takes a float.
		json += Utils.PropToJsonKeyPair("network", (float)network, true, true);
		json += Utils.PropToJsonKeyPair("health", health, false, true);
		if (!string.IsNullOrEmpty(upgradingTo))
		{
			json += ",";
			json += Utils.PropToJsonKeyPair("upgradingTo", upgradingTo, true, true);
			json += Utils.PropToJsonKeyPair("upgradeNotificationID", upgradeNotificationID, true, true);
			json += Utils.PropToJsonKeyPair("buildCompletedTime", buildCompletedTime, true, true);
			json += Utils.PropToJsonKeyPair("upgradingBot", (float)upgradingBot, false, false);
		}
		json += "}";
		return json; 
	}
}
