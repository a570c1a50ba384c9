/*
 * Fills one results row with an enemy type's loaded and lost counts and shows its sprite in two
 * images.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemiesUsedPanel : MonoBehaviour {

	public Text availableText;
	public Text destroyedText;
	public Image enemyImage;
	public Image enemyImage2;

	public void InitPanel(int available, int destroyed, string type)
	{
		// If there's not any enemies don't show the panel
		if(available <= 0)	
		{
			Destroy(this.gameObject);
			return;
		}

		availableText.text = "LOADED  " + available.ToString();

		// A zero or negative loss count leaves this text empty.
		destroyedText.text = (destroyed > 0) ? "LOST  " + destroyed.ToString() : string.Empty;

		// type doubles as the Resources path; an unmatched name gives a null sprite.
		enemyImage.sprite = Resources.Load<Sprite>(type);
		enemyImage2.sprite = Resources.Load<Sprite>(type);
	}
}
