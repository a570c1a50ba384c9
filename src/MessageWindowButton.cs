/*
 * Plain data holders describe a modal panel. Each has a title, question text, icon and background
 * sprites, up to four buttons and a slider entry that holds no data. Each button carries a title,
 * a background and a UnityAction to invoke. The constructors set nothing, so every field starts
 * null until a caller fills it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;


public class EventButtonDetails
{
    public string buttonTitle;
    public Sprite buttonBackground;
    public UnityAction action;
    
    public EventButtonDetails()
    {
        
    }
}

public class EventSliderDetails
{
    
    
    public EventSliderDetails()
    {

    }
}

public class ModalPanelDetails
{
    public string title;
    public string question;
    public Sprite iconImage;
    public Sprite panelBackgroundImage;
    public EventButtonDetails button1Details;
	public EventButtonDetails button2Details;
    public EventButtonDetails button3Details;
    public EventButtonDetails button4Details;//Don't ever use this one.  It's for special cases only and requires a special prefab to load.
    public EventSliderDetails sliderDetails;
    
    public ModalPanelDetails()
    {
        
    }
    
}
