/*
 * Builds a new lookup of six map definitions, keyed by the two-digit string codes "01" to "06".
 * Each entry is made from Vector4 arrays, a placement Vector4, a size Vector4 and plain numbers.
 * All of these are passed by position to MapOption's constructor, so what each number means
 * depends on that constructor's parameter order. Every Add uses the same argument order, so a new
 * map must follow the same slot layout as the six here.
 */
using UnityEngine;
using System.Collections.Generic;


public static class MapOptionGenerator
{
    /// <summary>
    /// Each call allocates a fresh dictionary and fresh arrays, so a caller that keeps the result
    /// does not share it with later calls.
    /// </summary>
    public static Dictionary<string,MapOption> CreateMapDictionary()
    {
        Dictionary<string,MapOption> mapDictionary = new Dictionary<string, MapOption> ();

        // Vector4 is used here as a record of four numbers rather than as a geometric vector; as
        // the trailing comment says, the w slot carries a z-rotation.
        Vector4 map1BuildingPosition = new Vector4 (29, 12, 0.25f, 0); //x, y, z, z-rot
        // Map 1 keeps its building position apart from map1SpawnPoints, unlike maps 2 to 6, which
        // put it into their spawn arrays.
        Vector4[] map1SpawnPoints = { new Vector4 (1, 6f, 7, 0), new Vector4(1, 6f, -6.5f, 0)}; 
		Vector4 map1MapPosition = new Vector4 (1.448f, 1.35f, 0.254f, 0);
        Vector4 map1MapSize = new Vector4(0.6655f, 0.535f, .010f, 0);

		// Map 1 fills the slot where later maps pass their spawn arrays with a one-element array
		// that holds only its building position. It fills the slot where later maps pass goal
		// points with map1SpawnPoints. Dictionary.Add throws ArgumentException on a repeated key,
		// so every code must be unique.
		mapDictionary.Add("01",new MapOption("Hope", "01", 1f, 1f, 1f, 1f, 5000f, 5, new Vector4[]{map1BuildingPosition}, map1SpawnPoints, map1MapPosition, map1MapSize));

        Vector4 map2BuildingPosition = new Vector4 (33, 6, 0.25f, 2.5f); //x, y, z, z-rot
        // From map 2 on, the building position is reused as element 0 of the spawn array, so index
        // 0 of these arrays is always the building entry.
        Vector4[] map2SpawnPoints = { map2BuildingPosition, new Vector4 (11, 12, -5.25f, -1), new Vector4(11, 12, 5.75f, -1),
            new Vector4 (4, 4, 3, 1), new Vector4(8, 4, -1.5f, 1)}; 
        Vector4[] map2GoalPoint = {new Vector4(5.5f, 1, -5.25f, -3.5f), new Vector4(5.5f, 1, 5.75f, -3.5f)};
        Vector4 map2MapPosition = new Vector4 (2.295f, 2.245f, 0.25f, 0);
        Vector4 map2MapSize = new Vector4(0.4775f, 0.4289f, .012f, 0);

        // The numeric arguments rise across the maps: the large float goes 5000, 7500, 10000,
        // 12500, 15000, 15000, and the integer goes 5, 8, 10, 15, 20, 25.
        mapDictionary.Add("02",new MapOption("Gusto", "02", 0.9f, 1f, 0.75f, 0.9f, 7500f, 8, map2SpawnPoints, map2GoalPoint, map2MapPosition, map2MapSize));

        Vector4 map3BuildingPosition = new Vector4 (37, 8, 0.25f, 2.5f); //x, y, z, z-rot
        Vector4[] map3SpawnPoints = { map3BuildingPosition, new Vector4 (10, 12, -6.5f, -1.5f), //Top Left
            new Vector4 (9, 5, 7.25f, -3.25f),
            new Vector4 (15, 4, -1.25f, 0.5f),
            new Vector4 (4, 3, 2.5f, 0.75f),//Top Right
            new Vector4(7, 3, 0.25f, -0.25f),
            new Vector4(7, 3, 7.75f, -2.25f),
            new Vector4(6, 3, 8f, -1.75f),
            new Vector4(3, 4, 5.25f, -3.5f),
            new Vector4(3, 4, -4.25f, -3.5f)}; 
        Vector4[] map3GoalPoint = {new Vector4(1, 4, 9, 2.5f), new Vector4(5.5f, 1, -6.25f, -4)}; //2 road, 2, street, z, zRot
        Vector4 map3MapPosition = new Vector4 (2.25f, 2.23f, 0.25f, 0);
        Vector4 map3MapSize = new Vector4(0.549f, 0.488f, .008f, -0.002f);

        mapDictionary.Add("03",new MapOption("River", "03", 1f, 1f, 0.75f, 0.75f, 10000f, 10, map3SpawnPoints, map3GoalPoint, map3MapPosition, map3MapSize));

        Vector4 map4BuildingPosition = new Vector4 (14, 2, 6.5f, 4f); //x, y, z, z-rot
        Vector4[] map4SpawnPoints = { map4BuildingPosition, new Vector4(18, 5, 5.5f, 2.75f), 
            new Vector4 (13, 2, 3.75f, 1), new Vector4(13, 2, 4.25f, 1.5f), new Vector4(13, 11, 3.25f, -1.75f),
            new Vector4 (3, 6, 6.75f, -3),
            new Vector4(6, 7, -.5f, -2.75f),
            new Vector4(3, 8, -6.75f, -.5f), //Middle
            new Vector4(3, 6, -5.75f, -1.5f),
            new Vector4(3, 4, -4.75f, -3),
            new Vector4(6, 4, -3, -3.5f),
            new Vector4(3.5f, 12.5f, -7.625f, 0.625f),
            new Vector4(3, 3, -8.25f, 3.25f),
            new Vector4(3, 3, -8.75f, 3.75f), //Only in Causeway
            new Vector4(3, 12f, -7.75f, .5f)}; //Wall
        // The first goal point shares its last two values (-8.75, 3.75) with the spawn entry
        // marked "Only in Causeway" above.
        Vector4[] map4GoalPoint = {new Vector4(1.5f, 1.5f, -8.75f, 3.75f),
            new Vector4(1, 3.5f, 9.5f, 2.75f)}; //2 Connected Roads
        Vector4 map4MapPosition = new Vector4 (2.253f, 2.23f, 0.26f, -0.01f);
        Vector4 map4MapSize = new Vector4(0.575f, 0.485f, .01f, 0f);

        mapDictionary.Add("04",new MapOption("Desert", "04", 0.75f, 0.5f, 0.5f, 0.1f, 12500f, 15, map4SpawnPoints, map4GoalPoint, map4MapPosition, map4MapSize));

        Vector4 map5BuildingPosition = new Vector4 (2, 10, -9f, 2f); //x, y, z, z-rot
        Vector4[] map5SpawnPoints = { map5BuildingPosition, new Vector4 (7, 9, -7.75f, 2.25f), new Vector4(7, 8, -5.25f, 2.5f), //Top Left
            new Vector4(2, 2, -3f, 2f), 
            new Vector4 (3, 5, -3.75f, 2.75f), //Middle
            new Vector4(3, 1, -2.25f, 3.75f),
            new Vector4(3, 2, -1.25f, 4),
            new Vector4(9, 4, 1.25f, 3.5f),
            new Vector4(11, 17, 2.25f, -.75f),
            new Vector4(3, 3, 3.25f, 3.25f),
            new Vector4(3, 15, 4.75f, -1.25f), //Top Right
            new Vector4(3, 14, 5.75f, -1.5f),
            new Vector4(3, 13, 6.25f, -1.75f),
            new Vector4(3, 12, 6.75f, -2),
            new Vector4(4, 4, 7.5f, 0f),
            new Vector4(4, 2, 9, 0f),
            new Vector4 (4, 11, -0.5f, -1.75f),//Bottom Right
            new Vector4(4, 9, -1, -1.25f),
            new Vector4(4, 5, -2, -1.75f),
            new Vector4(2, 1,-3.5f, -2.75f), //Bottom Right End
            new Vector4(11, 5, -6.75f, -3.75f),
            new Vector4(7, 3, -7.75f, -2.75f),
            new Vector4(5, 4, -7.25f, -2),
            new Vector4(2, 2, -5.5f, -1),
            new Vector4(2, 2, -6, -1.5f),
            new Vector4(1, 2, -4.25f, 0)}; 
        Vector4[] map5GoalPoint = {new Vector4(1, 3, -9, -3.5f), new Vector4(1, 5, -9, 2)}; 
        Vector4 map5MapPosition = new Vector4 (2.254f, 2.355f, 0.25f, -0.25f);
        Vector4 map5MapSize = new Vector4(0.574f, 0.486f, .01f, 0f);

        mapDictionary.Add("05",new MapOption("The Dock", "05", 0.6f, 0.6f, 0.6f, 0.9f, 15000f, 20, map5SpawnPoints, map5GoalPoint, map5MapPosition, map5MapSize));

        Vector4 map6BuildingPosition = new Vector4 (9, 2, 2.25f, 4f); //x, y, z, z-rot
        Vector4[] map6SpawnPoints = { map6BuildingPosition, new Vector4 (4, 1, -1f, 4.26f), new Vector4(3, 1, 5.25f, 3.76f), //Top
            new Vector4 (5, 2, -6.75f, 4),
            new Vector4 (4, 1, -4.5f, 4.25f),
            new Vector4 (2, 2, -7.5f, 1.75f),
            new Vector4 (2, 1, -6.5f, 2),
            new Vector4 (20, 3, -1.5f, 0.25f),
            new Vector4 (2, 2, -3.5f, -2.5f),
            new Vector4 (3, 1, 0.25f, -1.25f),
            new Vector4(14, 3, -.5f, 0.75f),
            new Vector4 (7, 1, 5.25f, 0.75f),
            new Vector4 (2, 2, 8, -0.5f),
            new Vector4 (3, 3, 7.75f, 0.25f),
            new Vector4 (2, 6, -7.5f, -3),
            new Vector4 (9, 6, -5.75f, -1),
            new Vector4 (17, 3, -.75f, 0.25f),
            new Vector4 (9, 1, -3.25f, -4.25f),
            new Vector4 (4, 2, -6.5f, -4),
            new Vector4 (8, 4, -2.5f, -0.5f),
            new Vector4 (5, 3, -4.75f, -2.25f),
            new Vector4 (5, 2, 0.25f, -4)}; 
        Vector4[] map6GoalPoint = {new Vector4(1, 2, 8, 0), new Vector4(1, 5, -7.5f, -2)}; 
        Vector4 map6MapPosition = new Vector4 (1.65f, 1.766948f, 0.25f, 0);
        Vector4 map6MapSize = new Vector4(0.6651065f, 0.612f, .015f, 0);

        mapDictionary.Add("06",new MapOption("Hot Spot", "06", 0.3f, 0.3f, 1, 0.1f, 15000f, 25, map6SpawnPoints, map6GoalPoint, map6MapPosition, map6MapSize));

        // Dictionary promises no enumeration order, so a given map is reliably reached only by its
        // code.
        return mapDictionary;
    }
}
