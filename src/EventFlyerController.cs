/*
 * Shows a popup flyer for the current ClownEvents event, at most once per event name, and keeps a
 * shown flag in PlayerPrefs. Awake publishes the static Instance and caches the Animator before
 * Start needs it. Start wires the close button and tries to show the flyer at once. ShowEventFlyer
 * can also be called again later.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventFlyerController : MonoBehaviour
{
    private static EventFlyerController _instance;
    public static EventFlyerController Instance { get { return _instance; } }

    private Animator flyerAnimator;
    public Button CloseButton;
    public RectTransform FlyerBorder;
    public Image EventFlyer;

    public bool isEventFlyerShowed
    {
        // The key is rebuilt from the current event on every access, so an event named X reads
        // "isXFlyerShowed". The value is stored as 1 or 0, and a missing key counts as not shown.
        get { return PlayerPrefs.GetInt("is" + ClownEvents.Instance.CurrentEvent.EventName + "FlyerShowed", 0) == 1 ? true : false; }
        set { PlayerPrefs.SetInt("is" + ClownEvents.Instance.CurrentEvent.EventName + "FlyerShowed", value == true ? 1 : 0); }
    }

    private void Awake()
    {
        _instance = this;
        flyerAnimator = GetComponent<Animator>();
    }
    private void Start()
    {
        CloseButton.onClick.AddListener(Handle_CloseButton);
        ShowEventFlyer();
    }

    public void ShowEventFlyer()
    {
        if( !ClownEvents.Instance.CurrentEvent.EventName.Equals("Classic") && isEventFlyerShowed == false)
        {
            if( ClownEvents.Instance.CurrentEvent.eventFlyer != null)
            {
                // The border is resized to the sprite's rect size so the frame matches the flyer's
                // pixel dimensions.
                FlyerBorder.sizeDelta = ClownEvents.Instance.CurrentEvent.eventFlyer.rect.size;
                EventFlyer.sprite = ClownEvents.Instance.CurrentEvent.eventFlyer;
            }
            else
            {
                // With no flyer sprite, a blank sprite tinted black is shown. It still plays the
                // animation and marks the flag as shown.
                EventFlyer.sprite = new Sprite();
                EventFlyer.color = Color.black;
            }
            flyerAnimator.Play("EventPopupOpen", -1, 0);
            isEventFlyerShowed = true;
        }else if( ClownEvents.Instance.CurrentEvent.EventName.Equals("Classic") )
        {
            // For "Classic", only the "isClassicFlyerShowed" key is cleared. The flags of other
            // events are untouched.
            isEventFlyerShowed = false;
        }
    }

    private void Handle_CloseButton()
    {
        flyerAnimator.Play("EventPopupClose", -1, 0);
    }
}
