/*
 * Connector piece whose sprite and rotation follow which neighbours it is linked to. Making or
 * removing a connection redraws it. SetImage reads the up, right, down and left flags and the
 * connection count, turns the sprite's parent about Y in 90-degree steps, and asks the sprite
 * sheet for the piece matching the count. Level 3B swaps the death explosion and sets its damage
 * from the upgrade.
 */
using UnityEngine;

public class S_Connector : StructureClass
{
    public GameObject explosion3b;

    public override void Awake()
    {
        base.Awake();
        attackBuffer = 0.45f;
    }

	public override void MakeConnection(int objectID) {
        base.MakeConnection(objectID);
        SetImage();
    }

    public override void RemoveConnection(int objectID) {
        base.RemoveConnection(objectID);
        SetImage();
    }

    public override void SetLevelTo(StructureUpgrade su)
    {
        base.SetLevelTo(su);
        if (su != null && su.level == "3B") {
            healthScript.deathExplosion = explosion3b;
            // The amount is written onto the component of the explosion3b object itself, not onto
            // a copy.
            healthScript.deathExplosion.GetComponent<DamageWithinRadius>().amount = su.explodeAmount;
        }
    }

    public override void SetImage() {
        if (broken) {
            brokenSpriteRend.gameObject.SetActive(true);

            baseSpriteOutlineRend.enabled = false;
            if (baseSpriteColorRend != null) {
                baseSpriteColorRend.enabled = false;
            }
        }
        else {
            brokenSpriteRend.gameObject.SetActive(false);

            // This is a local copy of the count, because corner pairs below change it to pick a
            // different sprite while the connection list stays unchanged.
            int connectionCount = connections.Count;
            // With one link, the rotation depends only on which side is linked.
            if (connectionCount == 1) {
                if (upC) { //1010
                    baseSpriteOutlineRend.gameObject.transform.parent.localEulerAngles = new Vector3(90, 180, 0);
                }
                else if (rightC) { //0110
                    baseSpriteOutlineRend.gameObject.transform.parent.localEulerAngles = new Vector3(90, 270, 0);
                }
                else if (downC) { //0101
                    baseSpriteOutlineRend.gameObject.transform.parent.localEulerAngles = new Vector3(90, 0, 0);
                }
                else if (leftC) { //1001
                    baseSpriteOutlineRend.gameObject.transform.parent.localEulerAngles = new Vector3(90, 90, 0);
                }
            }
            // Straight pairs keep a count of 2, while pairs that meet at a corner change it to 6
            // so the sprite sheet returns a separate corner sprite; for example, up and right
            // gives rotation 180 with count 6.
            if (connectionCount == 2) {
                if (rightC && leftC) {
                    baseSpriteOutlineRend.gameObject.transform.parent.localEulerAngles = new Vector3(90, 90, 0);
                }
                else if (upC && downC) {
                    baseSpriteOutlineRend.gameObject.transform.parent.localEulerAngles = new Vector3(90, 180, 0);
                }
                else if (upC && rightC) {
                    baseSpriteOutlineRend.gameObject.transform.parent.localEulerAngles = new Vector3(90, 180, 0);
                    connectionCount = 6;
                }
                else if (upC && leftC) {
                    baseSpriteOutlineRend.gameObject.transform.parent.localEulerAngles = new Vector3(90, 90, 0);
                    connectionCount = 6;
                }
                else if (downC && rightC) {
                    baseSpriteOutlineRend.gameObject.transform.parent.localEulerAngles = new Vector3(90, 270, 0);
                    connectionCount = 6;
                }
                else if (downC && leftC) {
                    baseSpriteOutlineRend.gameObject.transform.parent.localEulerAngles = new Vector3(90, 0, 0);
                    connectionCount = 6;
                }
            } else if (connectionCount == 3) {
                if (upC && downC && leftC) {
                    baseSpriteOutlineRend.gameObject.transform.parent.localEulerAngles = new Vector3(90, 0, 0);
                }
                else if (upC && rightC && leftC) {
                    baseSpriteOutlineRend.gameObject.transform.parent.localEulerAngles = new Vector3(90, 90, 0);
                }
                else if (upC && downC && rightC) {
                    baseSpriteOutlineRend.gameObject.transform.parent.localEulerAngles = new Vector3(90, 180, 0);
                }
                else if (leftC && downC && rightC) {
                    baseSpriteOutlineRend.gameObject.transform.parent.localEulerAngles = new Vector3(90, 270, 0);
                }
            }

            // The outline and colour sprites use the same level and count and differ only in the
            // final flag.
            baseSpriteOutlineRend.sprite = SpriteSheetManager.instance.GetConnectorSprite(structureType, structureLevel, connectionCount, true);
            if (baseSpriteColorRend != null) {
                baseSpriteColorRend.sprite = SpriteSheetManager.instance.GetConnectorSprite(structureType, structureLevel, connectionCount, false);
            }

            baseSpriteOutlineRend.enabled = true;
            if (baseSpriteColorRend != null) {
                baseSpriteColorRend.enabled = true;
            }
        }
    }
}
