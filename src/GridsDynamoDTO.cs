/*
 * Describes one player's base grid, including its structures and timing fields, in the shape that
 * is exchanged with DynamoDB through Lambda. GetJsonString turns it into a JSON string by hand,
 * one key pair at a time, with the structures array last. JsonToGrid goes the other way using
 * LitJson, then converts every date to UTC. GetTutorialGrid builds a fixed starting layout that
 * does not depend on any server data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class GridsDynamoDTO
{
    public GridsDynamoDTO()
    {
    }
    /// <summary>
    /// The property names are the JSON keys, both in GetJsonString and when LitJson maps the reply
    /// onto this object.
    /// </summary>
    public string user_id { get; set; }
    public string user_name { get; set; }
    public string arn_endpoint { get; set; }
    public string map { get; set; }
    public int under_attack { get; set; }
    public int under_attack_date { get; set; }
    public int epoc_time { get; set; }
    public int cloak_duration { get; set; }
    public DateTime cloaked_until { get; set; }
    public DateTime timestamp { get; set; }
    public List<StructureDynamoDTO> structures { get; set; } //We don't get these attributes back from the Lambda function when updating locations

    /// <summary>
    /// The int fields are written as whole numbers. The structures
    /// array is added last, inside the closing brace.
    /// </summary>
    public string GetJsonString() {
        return "{" +
            Utils.PropToJsonKeyPair("user_id", user_id) +
            Utils.PropToJsonKeyPair("user_name", user_name) +
            Utils.PropToJsonKeyPair("arn_endpoint", arn_endpoint) +
            Utils.PropToJsonKeyPair("map", map) +
            Utils.PropToJsonKeyPair("under_attack", under_attack) +
            Utils.PropToJsonKeyPair("under_attack_date", under_attack_date) +
            Utils.PropToJsonKeyPair("epoc_time", epoc_time) +
            Utils.PropToJsonKeyPair("cloak_duration", cloak_duration) +
            Utils.PropToJsonKeyPair("cloaked_until", cloaked_until) +
            Utils.PropToJsonKeyPair("timestamp", timestamp) +
            GetStructuresJsonString() +
        "}";
    }

    /// <summary>
    /// structures must not be null, because Count is read on it. Two structures give
    /// "structures":[{...},{...}], with the last comma trimmed off, and an empty list gives
    /// "structures":[].
    /// </summary>
    private string GetStructuresJsonString() {
        string output = "\"structures\":[";
        if (structures.Count > 0) {
            foreach (StructureDynamoDTO s in structures) {
                output += s.GetJsonString() + ",";
            }
            output = output.TrimEnd(',');

        }
        return output + "]";
    }

    /// <summary>
    /// ToUniversalTime treats values of Local or Unspecified kind as local time and leaves Utc
    /// values unchanged. This converts the grid's two dates and each structure's
    /// buildCompletedTime, so later comparisons all use UTC. The loop expects structures in the
    /// JSON.
    /// </summary>
    public static GridsDynamoDTO JsonToGrid(string jsonString) {
        GridsDynamoDTO gridDto = ThirdParty.Json.LitJson.JsonMapper.ToObject<GridsDynamoDTO>(jsonString);
        gridDto.cloaked_until = gridDto.cloaked_until.ToUniversalTime();
        gridDto.timestamp = gridDto.timestamp.ToUniversalTime();

        foreach (StructureDynamoDTO s in gridDto.structures) {
            s.buildCompletedTime = s.buildCompletedTime.ToUniversalTime();
        }

        return gridDto;
    }

    /// <summary>
    /// Builds a new grid on every call, so callers may change it, as with user_name, without
    /// affecting later calls. DateTime.MinValue plus two days places both dates far in the past, so
    /// any comparison with the current time finds them already passed.
    /// </summary>
    public static GridsDynamoDTO GetTutorialGrid() {
        GridsDynamoDTO tutorialGrid = new GridsDynamoDTO() {
            user_id = "tutorial1",
            cloaked_until = DateTime.MinValue.AddDays(2),
            cloak_duration = 1,
            timestamp = DateTime.MinValue.AddDays(2),
            map = "01",
            structures = new List<StructureDynamoDTO>() {
                    new StructureDynamoDTO() {
                        // Four structures across networks 1 and 2, none of them upgrading. The
                        // connector's x of 2.25 is midway between the solar field's 1.5 and the
                        // battery's 3.
                        type = "solarField",
                        level= "1",
                        x_position = 1.5f,
                        z_position = 1,
                        energy_in_storage  = 0,
                        network  = 1,
                        health = -70,
                        upgradingTo = "",
                        upgradeNotificationID = "",
                        buildCompletedTime = DateTime.MinValue,
                        upgradingBot = 0
                    },
                        new StructureDynamoDTO() {
                        type = "battery",
                        level= "1",
                        x_position = 3,
                        z_position = 1,
                        energy_in_storage  = 1000,
                        network  = 1,
                        health = -40,
                        upgradingTo = "",
                                upgradeNotificationID = "",
                            buildCompletedTime = DateTime.MinValue,
                        upgradingBot = 0
                    },
                    new StructureDynamoDTO() {
                        type = "connector",
                        level= "1",
                        x_position = 2.25f,
                        z_position = 1.25f,
                        energy_in_storage  = 0,
                        network  = 1,
                        health = -70,
                        upgradingTo = "",
                        upgradeNotificationID = "",
                        buildCompletedTime = DateTime.MinValue,
                        upgradingBot = 0
                    },
                        new StructureDynamoDTO() {
                        type = "solarTurret",
                        level= "1",
                        x_position = .5f,
                        z_position = 2,
                        energy_in_storage  = 0,
                        network  = 2,
                        health = 0,
                        upgradingTo = "",
                        upgradeNotificationID = "",
                        buildCompletedTime = DateTime.MinValue,
                        upgradingBot = 0
                    },
            },
            epoc_time = 1083125335,
            user_name = "PURGO-1A42F9DB3" //Get replaced later
        };

        // The caller receives its own copy of the tutorial layout.
        return tutorialGrid;
    }
}
