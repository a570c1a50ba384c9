/*
 * Builds a level's playfield from a table of MapOption entries. Start loads the table, and InitMap
 * clears the previous sections, copies the level's ratings, and instantiates build areas and,
 * outside simulation mode, goal areas while widening a bounding rectangle. It then places the
 * background and edge sprites. Show, Hide and Toggle switch the section mesh renderers.
 * CheckGoalsConnected tests whether a later goal shares a structure network with the first, and
 * the two transition methods recolor the particle systems. InitMap relies on Start having filled
 * mapOptionDictionary and on gameController, buildAreas and goalAreas being assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapClass : MonoBehaviour {
    [ReadOnly]
    public string level;
    [ReadOnly]
    public string levelName;
    [ReadOnly]
    public float solarRating;
    [ReadOnly]
    public float windRating;
    [ReadOnly]
    public float biomassRating;
    [ReadOnly]
    public float geoRating;
    [ReadOnly]
    public float energyCapacityNeeded;
    [ReadOnly]
    public int capsNeeded;
    /// <summary>
    /// Records visibility for ToggleMap and so that the map-on sound plays only on a
    /// hidden-to-shown change.
    /// </summary>
    private bool showingMap = false;

    public GameObject buildAreaPrefab;
    public GameObject goalAreaPrefab;
    public SpriteRenderer backgroundImage;
    public SpriteRenderer mapEdge;
    public ParticleSystem circuitCloseParticleSys;
    public ParticleSystem circuitDistantParticleSys;
    public ParticleSystem nebulaParticleSys;

    public GameController gameController;
    /// <summary>
    /// Keyed by the level string and indexed directly, so an unknown level throws
    /// KeyNotFoundException.
    /// </summary>
    public Dictionary<string, MapOption> mapOptionDictionary;
    public Material buildAreaMaterial;
    public Material simAreaMaterial;
    public List<MapSectionClass> buildAreas;
    public List<MapSectionClass> goalAreas;

    /// <summary>
    /// Reset to 0 and then only widened, so the rectangle always includes the origin. One area of
    /// width 4 at x 10 gives xMin 0 and xMax 12.
    /// </summary>
    public float xMin, xMax, zMin, zMax;

    private void Start() {
        // InitMap called before this runs would find the dictionary null.
        mapOptionDictionary = MapOptionGenerator.CreateMapDictionary();
    }

    public void InitMap(string level) {
        this.level = level;
        // Clearing comes first so sections and bounds from an earlier level do not pile up.
        ClearMapSections();
        InitStats();
        InitBackground();
    }

    private void InitStats() {
        levelName = "Level " + level;
        solarRating = mapOptionDictionary[level].solarRating;
        windRating = mapOptionDictionary[level].windRating;
        biomassRating = mapOptionDictionary[level].biomassRating;
        geoRating = mapOptionDictionary[level].geoRating;
        capsNeeded = mapOptionDictionary[level].capsNeeded;
        energyCapacityNeeded = mapOptionDictionary[level].energyNeeded;

        // Each Vector4 packs width, height, x position and z position, in that order.
        foreach (Vector4 buildArea in mapOptionDictionary[level].buildAreas) {
            AddBuildArea(buildArea.x, buildArea.y, buildArea.z, buildArea.w);
        }
        // In simulation mode no goals are created, so goalAreas stays empty and
        // CheckGoalsConnected returns false.
        if (!gameController.simulationMode) {
            foreach (Vector4 goal in mapOptionDictionary[level].goalAreas) {
                AddGoal(goal.x, goal.y, goal.z, goal.w);
            }
        }

        // ShowMap skips its sound in simulation mode, so this initial show is silent.
        if (gameController.simulationMode) {
            ShowMap();
        } else {
            HideMap();
        }
    }
    
    private void InitBackground() {
        // Loads the sprite at Resources path "lvl" plus the level, for example "lvl3" for level
        // "3".
        backgroundImage.sprite = Resources.Load<Sprite>("lvl" + level);
        // For the image, x and y are scale and z and w are world x and z at a fixed height of
        // -1.5. For the edge, x and y are scale and z and w are local x and y.
        backgroundImage.transform.localScale = new Vector3(mapOptionDictionary[level].imageDimensions.x, mapOptionDictionary[level].imageDimensions.y, 1);
        backgroundImage.transform.position = new Vector3(mapOptionDictionary[level].imageDimensions.z, -1.5f, mapOptionDictionary[level].imageDimensions.w);
        mapEdge.transform.localScale= new Vector3(mapOptionDictionary[level].edgeDimensions.x, mapOptionDictionary[level].edgeDimensions.y, 1);
        mapEdge.transform.localPosition = new Vector3(mapOptionDictionary[level].edgeDimensions.z, mapOptionDictionary[level].edgeDimensions.w, 0);
        mapEdge.gameObject.SetActive(!gameController.simulationMode);
        // Keeps the RGB and sets only the alpha, 0.65 in simulation mode and opaque otherwise.
        backgroundImage.color = new Color(backgroundImage.color.r, backgroundImage.color.g, backgroundImage.color.b, gameController.simulationMode ? 0.65f : 1);
        backgroundImage.gameObject.SetActive(true);
    }

    public void ClearMapSections() {
        // Destroy takes effect later in the frame, but the lists are cleared at once, so they hold
        // no stale sections.
        foreach (var buildArea in buildAreas) {
            Destroy(buildArea.gameObject);
        }
        buildAreas.Clear();

        foreach (var goalArea in goalAreas) {
            Destroy(goalArea.gameObject);
        }
        goalAreas.Clear();
        xMin = xMax = zMin = zMax = 0f;
    }

    private void AddGoal(float width, float height, float x, float z) {
        // Goal sections sit at -0.35, 0.05 above build sections at -0.4; the true flag marks the
        // section as a goal.
        GameObject goalAreaGameObject = Instantiate(goalAreaPrefab, new Vector3(x, -0.35f, z), goalAreaPrefab.transform.rotation);
        MapSectionClass goalSection = goalAreaGameObject.GetComponent<MapSectionClass>();
        goalSection.InitMapSection(width, height, this, true);
        goalAreas.Add(goalSection);

        UpdateMapBounds(width, height, x, z);
    }

    private void AddBuildArea(float width, float height, float x, float z) {
        GameObject buildAreaGameObject = Instantiate(buildAreaPrefab, new Vector3(x, -0.4f, z), buildAreaPrefab.transform.rotation);
        MapSectionClass buildSection = buildAreaGameObject.GetComponent<MapSectionClass>();
        buildSection.InitMapSection(width, height, this, false);
        buildAreas.Add(buildSection);

        UpdateMapBounds(width, height, x, z);
    }

    //check to see if goals are connected
    //return true if a later goal holds a ring/net that was found in the first goal
    public bool CheckGoalsConnected() {

        //Iterate through the goals in order
        List<int> foundRings = new List<int>();
        int goalNumber = 1;

        foreach (MapSectionClass section in goalAreas) {
            // Only the keys, structure ids, are used; the values are ignored.
            foreach (KeyValuePair<int, int> kv in section.structures) {
                //don't care about roads
                if (gameController.structureDictionary.ContainsKey(kv.Key)) {
                    int ring = gameController.structureDictionary[kv.Key].GetComponent<StructureClass>().network;

                    // Order follows goalAreas. The first goal collects networks and any later goal
                    // returns true on a match. If the first goal has networks 2 and 5 and the
                    // second has a structure on 5, the result is true. A repeated network in the
                    // first goal is not added twice.
                    if (foundRings.IndexOf(ring) != -1) {
                        //a later goal shares a ring with the first goal
                        if (goalNumber > 1) {
                            return true;
                        }
                    } else if (goalNumber == 1) {
                        //rings of the first goal
                        foundRings.Add(ring);
                    }
                }
            }

            //move on to the next goal
            goalNumber++;
        }

        //return false if none are connected or there only one goal
        return false;
    }

    public void HideMap() {



        showingMap = false;
        foreach (MapSectionClass goalSection in goalAreas) {
            // Sections or renderers may already be destroyed or missing, so each is null-checked.
            if (goalSection != null && goalSection.meshRenderer != null) {
                goalSection.meshRenderer.enabled = false;
            }
        }
        foreach (MapSectionClass buildSection in buildAreas) {
            if (buildSection != null && buildSection.meshRenderer != null) {
                buildSection.meshRenderer.enabled = false;
            }
        }
    }

    public void ShowMap() {

        // Sound plays only on a change from hidden to shown outside simulation mode.
        if (!showingMap && !gameController.simulationMode) {
            AudioManager.instance.PlayMapOn();
        }

        this.showingMap = true;
        foreach (MapSectionClass goalSection in goalAreas) {
            if (goalSection != null && goalSection.meshRenderer != null) {
                goalSection.meshRenderer.enabled = true;
            }
        }
        foreach (MapSectionClass buildSection in buildAreas) {
            if (buildSection != null && buildSection.meshRenderer != null) {
                buildSection.meshRenderer.enabled = true;
            }
        }
    }

    public void ToggleMap() {
        if (showingMap) {
            HideMap();
        } else {
            ShowMap();
        }
    }

    private void UpdateMapBounds(float width, float height, float x, float z) {
        // Each area extends half its width or height either side of its center.
        xMin = Mathf.Min(xMin, (-(width / 2f) + x));
        xMax = Mathf.Max(xMax, ((width / 2f) + x));
        zMin = Mathf.Min(zMin, (-(height / 2f) + z));
        zMax = Mathf.Max(zMax, ((height / 2f) + z));
    }

    public void TransitionToSimulationMode() {
        backgroundImage.gameObject.SetActive(false);
        //change colors to orange
        ParticleSystem.TrailModule circuitCloseTM = circuitCloseParticleSys.trails;
        circuitCloseTM.colorOverLifetime = new ParticleSystem.MinMaxGradient(ColorPalette.orange);

        ParticleSystem.TrailModule circuitDistantTM = circuitDistantParticleSys.trails;
        circuitDistantTM.colorOverLifetime = new ParticleSystem.MinMaxGradient(ColorPalette.orange);

        ParticleSystem.MainModule nebulaMod = nebulaParticleSys.main;
        // Two colors make each particle's start color random between them, differing only in
        // alpha.
        nebulaMod.startColor = new ParticleSystem.MinMaxGradient(new Color(183/255f, 88/255f, 5/255f, 5/255f), new Color(183/255f, 88/255f, 5/255f, 15/255f));
    }

    public void TransitionToBuildMode() {
        backgroundImage.gameObject.SetActive(false);
        //change colors to blue
        ParticleSystem.TrailModule circuitCloseTM = circuitCloseParticleSys.trails;
        circuitCloseTM.colorOverLifetime = new ParticleSystem.MinMaxGradient(ColorPalette.blue);

        ParticleSystem.TrailModule circuitDistantTM = circuitDistantParticleSys.trails;
        circuitDistantTM.colorOverLifetime = new ParticleSystem.MinMaxGradient(ColorPalette.blue);

        ParticleSystem.MainModule nebulaMod = nebulaParticleSys.main;
        nebulaMod.startColor = new ParticleSystem.MinMaxGradient(new Color(1/255f, 136/255f, 156/255f, 5/255f), new Color(1/255f, 136/255f, 156/255f, 15/255f));
    }
}

/// <summary>
/// Plain data record for one level, read by MapClass through mapOptionDictionary.
/// </summary>
public class MapOption {
    public string levelName;
    public string levelId;
    public float solarRating;
    public float windRating;
    public float geoRating;
    public float biomassRating;
    public float energyNeeded;
    public int capsNeeded;
    public Vector4[] buildAreas;
    public Vector4[] goalAreas;
    public Vector4 imageDimensions;
    public Vector4 edgeDimensions;

    /// <summary>
    /// Geo comes before biomass in the parameter list, so callers must pass the arguments in this
    /// order.
    /// </summary>
    public MapOption(string name, string id, float solar, float wind, float geo, float biomass, float energyNeeded, int capsNeeded, Vector4[] buildAreas, Vector4[] goalAreas, Vector4 imageDim, Vector4 edgeDim) {
        levelName = name;
        levelId = id;
        solarRating = solar;
        windRating = wind;
        geoRating = geo;
        biomassRating = biomass;
        this.energyNeeded = energyNeeded;
        this.capsNeeded = capsNeeded;
        this.buildAreas = buildAreas;
        this.goalAreas = goalAreas;
        imageDimensions = imageDim;
        edgeDimensions = edgeDim;
    }
}
