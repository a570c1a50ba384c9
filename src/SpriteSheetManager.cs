/*
 * Holds a persistent singleton that loads three sprite sheets from Resources in Awake and maps
 * structure types, levels, connection shapes and character expressions to indices within them.
 * GetStructureSprite joins type and level into a key and switches on it. Connectors go to
 * GetConnectorSprite, and keys that match no case fall back to a Resources sprite named by the
 * key. The outline flag chooses between the outline and colour sheets. Callers reach the manager
 * through instance once Awake has run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SpriteSheetManager : MonoBehaviour
{

    public static SpriteSheetManager instance = null;

    [ReadOnly]
    public Sprite[] structuresSpriteSheetOutline;
    [ReadOnly]
    public Sprite[] structuresSpriteSheetColors;
    [ReadOnly]
    public Sprite[] charactersSpriteSheet;

	private void Awake()
    {
        // The first manager to wake claims the static instance, and any later copy destroys its
        // own GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        // The manager survives scene loads, so the loaded sheets are shared across scenes.
        DontDestroyOnLoad(gameObject);

        InitSpriteSheet(ref structuresSpriteSheetOutline, "structuresSSoutline");
        InitSpriteSheet(ref structuresSpriteSheetColors, "structuresSScolor");
        InitSpriteSheet(ref charactersSpriteSheet, "charactersSS_512");
    }

    private void InitSpriteSheet(ref Sprite[] spriteSheet, string fileName)
    {
        // LoadAll returns every sprite under that Resources path; all hard-coded indices in this
        // class assume each sheet's sprites come back in a fixed order.
        spriteSheet = Resources.LoadAll<Sprite>(fileName);
    }
    

    private Sprite GetStructureSpriteAtIndex(int index, bool outline)
    {
        // Only the upper bound is checked, so an index within the chosen sheet returns that sprite
        // directly.
        if(outline && structuresSpriteSheetOutline.Length > index)
        {
            return structuresSpriteSheetOutline[index];
        }
        else if (!outline && structuresSpriteSheetColors.Length > index)
        {
            return structuresSpriteSheetColors[index];
        }

        // The fallback is element 0 of the outline sheet even when a colour sprite was requested;
        // if the outline sheet loaded no sprites, this indexing throws.
        return structuresSpriteSheetOutline[0]; //incase not initted
    }

    private Sprite GetCharacterSpriteAtIndex(int index)
    {
        if (charactersSpriteSheet.Length > index)
        {
            return charactersSpriteSheet[index];
        }

        // Out-of-range character indices fall back to element 0; index 11 is what the lookups use
        // for a blank face.
        return charactersSpriteSheet[0]; //incase not initted
    }

    public Sprite GetStructureSprite(string structureType, string structureLevel, bool outline, int connectionCount = 0)
    {
        // Type and level are concatenated, so "solarField" with "3A" becomes "solarField3A".
        // Bamboo levels arrive with suffixes such as "1_low".
        string key = structureType + structureLevel;

        switch (key)
        {
            case "solarField1":
                return GetStructureSpriteAtIndex(4, outline);
            case "solarField2":
                return GetStructureSpriteAtIndex(5, outline);
            case "solarField3A":
                return GetStructureSpriteAtIndex(6, outline);
            case "solarField3B":
                return GetStructureSpriteAtIndex(7, outline);

            case "solarTurret1":
                return GetStructureSpriteAtIndex(12, outline);
            case "solarTurret2":
                return GetStructureSpriteAtIndex(13, outline);
            case "solarTurret3A":
                return GetStructureSpriteAtIndex(14, outline);
            case "solarTurret3B":
                return GetStructureSpriteAtIndex(15, outline);

            case "battery1":
                return GetStructureSpriteAtIndex(0, outline);
            case "battery2":
                return GetStructureSpriteAtIndex(1, outline);
            case "battery3A":
                return GetStructureSpriteAtIndex(2, outline);
            case "battery3B":
                return GetStructureSpriteAtIndex(3, outline);

            case "windTurbine1":
                return GetStructureSpriteAtIndex(20, outline);
            case "windTurbine2":
                return GetStructureSpriteAtIndex(21, outline);
            case "windTurbine3A":
                return GetStructureSpriteAtIndex(22, outline);
            case "windTurbine3B":
                return GetStructureSpriteAtIndex(23, outline);

            case "cspTower1":
                return GetStructureSpriteAtIndex(28, outline);
            case "cspTower2":
                return GetStructureSpriteAtIndex(29, outline);
            case "cspTower3A":
                return GetStructureSpriteAtIndex(30, outline);
            case "cspTower3B":
                return GetStructureSpriteAtIndex(31, outline);

            case "geothermalField1":
                return GetStructureSpriteAtIndex(8, outline);
            case "geothermalField2":
                return GetStructureSpriteAtIndex(9, outline);
            case "geothermalField3A":
                return GetStructureSpriteAtIndex(10, outline);
            case "geothermalField3B":
                return GetStructureSpriteAtIndex(11, outline);

            // Each bamboo level has _low, _med and _high variants; the bare level with no suffix
            // jumps to the _high case through goto case.
            case "bambooField1_low":
                return GetStructureSpriteAtIndex(32, outline);
            case "bambooField1_med":
                return GetStructureSpriteAtIndex(27, outline);
            case "bambooField1_high":
                return GetStructureSpriteAtIndex(26, outline);
            case "bambooField1":
                goto case "bambooField1_high";

            case "bambooField2_low":
                return GetStructureSpriteAtIndex(25, outline);
            case "bambooField2_med":
                return GetStructureSpriteAtIndex(24, outline);
            case "bambooField2_high":
                return GetStructureSpriteAtIndex(19, outline);
            case "bambooField2":
                goto case "bambooField2_high";

            case "bambooField3A_low":
                return GetStructureSpriteAtIndex(18, outline);
            case "bambooField3A_med":
                return GetStructureSpriteAtIndex(17, outline);
            case "bambooField3A_high":
                return GetStructureSpriteAtIndex(16, outline);
            case "bambooField3A":
                goto case "bambooField3A_high";

            // Every 3B bamboo variant reuses the level-2 sprites (indices 25, 24 and 19) rather
            // than having its own.
            case "bambooField3B_low":
                goto case "bambooField2_low";
            case "bambooField3B_med":
                goto case "bambooField2_med";
            case "bambooField3B_high":
                goto case "bambooField2_high";
            case "bambooField3B":
                goto case "bambooField2_high";


            default:
                // Connectors are handled outside the switch because their sprite depends on
                // connectionCount as well as level.
                if (structureType == "connector")
                {
                    return GetConnectorSprite(structureType, structureLevel, connectionCount, outline);
                }
                else // We didn't find the structure type/level combination, just use the button icon.
                {
                    // Resources.Load returns null when no sprite exists at that path, so callers
                    // can receive null here.
                    return Resources.Load<Sprite>(structureType + structureLevel);
                }

        }
    }

    /// <summary>
    /// The index is connectionCount, with 6 mapped to 5, plus 33, plus 8, 16 or 24 for levels "2",
    /// "3A" or "3B"; any other level adds nothing. For example, 3 connections at level 3A give
    /// 3+33+16 = 52, and 6 connections at level "1" give 5+33 = 38.
    /// </summary>
    public Sprite GetConnectorSprite(string structureType, string structureLevel, int connectionCount, bool outline)
    {
        int sprite_index = connectionCount;

        if (sprite_index == 6) {
            sprite_index--;
        }

        sprite_index += 33; //Skip the first group of sprites

        if (structureLevel == "2")
        {
            sprite_index += 8;
        }
        else if (structureLevel == "3A")
        {
            sprite_index += 16;
        }
        else if (structureLevel == "3B")
        {
            sprite_index += 24;
        }

        return GetStructureSpriteAtIndex(sprite_index, outline);
    }
    
    public Sprite GetConnectionSprite(string structureType, string structureLevel, string shape, bool outline) 
    {
        // The index starts at 39 and adds 1 for solarField, solarTurret and cspTower, then 16 for
        // the "down" shape or 8 for "left"; any other shape adds nothing. For example, a cspTower
        // with "down" gives 39+1+16 = 56, and a battery with "left" gives 47.
        int sprite_index = 39;

        if(structureType == "solarField" 
            || structureType == "solarTurret"
            || structureType == "cspTower")
        {
            sprite_index++;
        }

        if(shape == "down") {
            sprite_index += 16;
        }
        else if(shape == "left") {
            sprite_index += 8;
        }
        
        return GetStructureSpriteAtIndex(sprite_index, outline);
    }

    public Sprite GetCharacterSprite(string character, string expression)
    {
        int spriteIndex = 0;

        // Both the character and expression strings are lowercased, so matching ignores case;
        // "confused" reuses Chuster's "worried" sprite.
        switch(character.ToLower())
        {
            case "chuster":
                switch(expression.ToLower())
                {
                    case "smile":
                        spriteIndex = 0;
                        break;
                    case "happy":
                        spriteIndex = 1;
                        break;
                    case "mad":
                        spriteIndex = 2;
                        break;
                    case "think":
                        spriteIndex = 3;
                        break;
                    case "shocked":
                        spriteIndex = 4;
                        break;
                    case "worried":
                        spriteIndex = 5;
                        break;
                    case "confused":
                        goto case "worried";
                    default:
                        // Any unknown expression, or any unknown character further below, reports
                        // through eError and uses the blank index 11 instead of failing.
                        this.eError("Can't find Chuster expression!");
                        spriteIndex = 11; //blank
                        break;
                }
                break;
            case "novi":
                switch (expression.ToLower())
                {
                    case "normal":
                        spriteIndex = 6;
                        break;
                    case "think":
                        spriteIndex = 7;
                        break;
                    case "mad":
                        spriteIndex = 8;
                        break;
                    case "eyeroll":
                        spriteIndex = 9;
                        break;
                    case "eyebrow":
                        spriteIndex = 10;
                        break;
                    default:
                        this.eError("Can't find Novi expression!");
                        spriteIndex = 11; //blank
                        break;
                }
                break;
            case "smith":
                switch (expression.ToLower())
                {
                    case "normal":
                        spriteIndex = 12;
                        break;
                    case "hand":
                        spriteIndex = 13;
                        break;
                    default:
                        this.eError("Can't find Smith expression!");
                        spriteIndex = 11; //blank
                        break;
                }
                break;
            default:
                this.eError("Can't find character!");
                spriteIndex = 11; //blank
                break;
        }

        return GetCharacterSpriteAtIndex(spriteIndex);
    }
}
