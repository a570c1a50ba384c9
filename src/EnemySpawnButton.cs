/*
 * A selectable button for one enemy type that shows queued and loaded counts and tells
 * GameController which type to spawn when clicked. InitEnemySpawnPanel sets the type, clears the
 * counts, loads the sprite and attaches the click handler; the load panel later pushes counts in
 * through the SetAmount methods. Selecting and unselecting only recolor while the Button component
 * is enabled, so a disabled button keeps its gray until EnableButton runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemySpawnButton : MonoBehaviour
{
    // UI stuff
    public Text amountQueuedText, amountLoadedText;
    public Image enemySpriteImage, enemySpriteImage2, backgroundBorderImage, backgroundTextureImage;

    private GameController gameController; //the gameController
    
    //Observer stuff
    [HideInInspector] public int level;
    [HideInInspector] public string type;//grunt, centurion, crawler, hatcher

    void Awake()
    {
        GameObject gameControllerObject = GameObject.FindWithTag("GameController");
        if (gameControllerObject != null)
        {
            gameController = gameControllerObject.GetComponent<GameController>();
        }
    }

	public void InitEnemySpawnPanel(string type, int level)
	{
		this.type = type;
		this.level = level;
		
		SetAmountsText(0,0);
		SetImage();
		
		GetComponent<Button>().onClick.AddListener (() => {
			OnButtonClick();
		});
	}
	
	public void SetAmountQueuedText(int amount)
	{
		// Zero or negative counts show blank text rather than 0, and queued counts get a leading
		// plus.
		if(amount <= 0)	{amountQueuedText.text = string.Empty;}
		else			{amountQueuedText.text = "+" + amount.ToString();}
	}
	
	public void SetAmountLoadedText(int amount)
	{
		if(amount <= 0)	{amountLoadedText.text = string.Empty;}
		else			{amountLoadedText.text = amount.ToString();}
	}

	public void SetAmountsText(int queued, int loaded)
	{
		SetAmountQueuedText(queued);
		SetAmountLoadedText(loaded);
	}
	
	public void SetImage()
	{
        // The sprite is loaded from a Resources path equal to the type name, and both sprite
        // images share it. A missing asset leaves them with a null sprite.
        Sprite img = Resources.Load<Sprite>(type);
        enemySpriteImage.sprite = img;
        enemySpriteImage2.sprite = img;
    }
	
	public void SetLevel(int newLevel)
	{
		level = newLevel;
	}
	
	public void OnButtonClick()
	{
		gameController.SwitchEnemyToSpawn(type);
		AudioManager.instance.PlayEnemyLoadBegin();
	}

    public void SelectButton()
    {
        if(GetComponent<Button>().enabled)
        {
            backgroundTextureImage.color = ColorPalette.orange;
            backgroundBorderImage.color = ColorPalette.orange;
        }
    }

    public void UnselectButton()
    {
        if (GetComponent<Button>().enabled)
        {
            backgroundTextureImage.color = ColorPalette.white;
            backgroundBorderImage.color = ColorPalette.white;
        }
    }

    public void DisableButton()
    {
        backgroundTextureImage.color = ColorPalette.gray;
        backgroundBorderImage.color = ColorPalette.gray;
        enemySpriteImage.color = ColorPalette.gray;
        enemySpriteImage2.color = ColorPalette.gray;
        // Only the Button component is disabled, not the GameObject, so the button stays visible
        // while it ignores clicks and color changes from selection.
        GetComponent<Button>().enabled = false;
    }

    public void EnableButton()
    {
        backgroundTextureImage.color = ColorPalette.white;
        backgroundBorderImage.color = ColorPalette.white;
        enemySpriteImage.color = Color.white;
        enemySpriteImage2.color = Color.white;
        GetComponent<Button>().enabled = true;
    }
}
