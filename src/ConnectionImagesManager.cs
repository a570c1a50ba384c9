/*
 * Shows the corner joins of a structure, using one outline renderer and one colour renderer per
 * corner, from eight connection flags read from sc. SetImages sends each corner's pair of flags to
 * SetRenderer, which picks a sprite by the structure's type and level or hides the renderer.
 * HideImages switches all eight off. sc and every renderer must be assigned before either method
 * is called.
 */
using UnityEngine;

public class ConnectionImagesManager : MonoBehaviour 
{	
	public StructureClass sc;

	[AlertIfNull]
	public SpriteRenderer topRightOutline;
	[AlertIfNull]
	public SpriteRenderer topLeftOutline;
	[AlertIfNull]
	public SpriteRenderer bottomRightOutline;
	[AlertIfNull]
	public SpriteRenderer bottomLeftOutline;
	[AlertIfNull]
	public SpriteRenderer topRightColor;
	[AlertIfNull]
	public SpriteRenderer topLeftColor;
	[AlertIfNull]
	public SpriteRenderer bottomRightColor;
	[AlertIfNull]
	public SpriteRenderer bottomLeftColor;

    public void SetImages()
    {
		// Each corner's outline and colour renderer get the same flag pair, so both always agree
		// on shape and visibility.
		SetRenderer (topRightOutline, sc.upRightC, sc.rightUpC, true);
		SetRenderer (topLeftOutline, sc.leftUpC, sc.upLeftC, true);
		SetRenderer (bottomRightOutline, sc.rightDownC, sc.downRightC, true);
		SetRenderer (bottomLeftOutline, sc.downLeftC, sc.leftDownC, true);
		SetRenderer (topRightColor, sc.upRightC, sc.rightUpC, false);
		SetRenderer (topLeftColor, sc.leftUpC, sc.upLeftC, false);
		SetRenderer (bottomRightColor, sc.rightDownC, sc.downRightC, false);
		SetRenderer (bottomLeftColor, sc.downLeftC, sc.leftDownC, false);
    }

	public void HideImages() 
	{
		topRightOutline.gameObject.SetActive (false);
		topLeftOutline.gameObject.SetActive (false);
		bottomRightOutline.gameObject.SetActive (false);
		bottomLeftOutline.gameObject.SetActive (false);

		topRightColor.gameObject.SetActive (false);
		topLeftColor.gameObject.SetActive (false);
		bottomRightColor.gameObject.SetActive (false);
		bottomLeftColor.gameObject.SetActive (false);
	}

	/// <summary>
	/// The first flag selects the "down" piece and the second the "left" piece, whatever the
	/// corner; both set gives "full" and neither hides the renderer. The object is activated first
	/// so that a newly set sprite is visible, and the last branch switches it off again.
	/// </summary>
	public void SetRenderer(SpriteRenderer sr, bool down, bool left, bool outline) {
		sr.gameObject.SetActive(true);

		if (down && left) {
			sr.sprite = SpriteSheetManager.instance.GetConnectionSprite(sc.structureType, sc.structureLevel, "full", outline);
		} else if (down) {
			sr.sprite = SpriteSheetManager.instance.GetConnectionSprite(sc.structureType, sc.structureLevel, "down", outline);
		} else if (left) {
			sr.sprite = SpriteSheetManager.instance.GetConnectionSprite(sc.structureType, sc.structureLevel, "left", outline);
		}
		else {
			sr.gameObject.SetActive(false);
		}
	}
}
