/*
 * Queues notifications and plays them one at a time through a popup animator. Each
 * PushNotification overload activates the object, copies the template of the requested type, fills
 * in its fields and enqueues it. Update starts one NotificationAnimation coroutine whenever the
 * queue has items and none is playing, and deactivates the object once the queue is empty and
 * idle. The isAnimationPlaying flag is the lock shared between Update and the coroutine. Disabling
 * the object discards anything still queued.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NotificationSystem : MonoBehaviour
{
    private static NotificationSystem _instance;

    public static NotificationSystem Instance { get { return _instance; } }

    public Animator NotificationAnimController;

    public Image NotificationIcon;

    public TextMeshProUGUI NotificationStaticText;

    public Text NotificationDynamicText;

    /// <summary>
    /// These are the templates. GetNotification needs exactly one entry per NotificationType that
    /// is pushed.
    /// </summary>
    public List<Notification> Notifications;

    /// <summary>
    /// Set when a coroutine starts and cleared 1.55 seconds later, so Update cannot start a second
    /// popup over a running one.
    /// </summary>
    private bool isAnimationPlaying;

    private Queue<Notification> _notificationQueue = new Queue<Notification>();

    void Awake()
    {
        _instance = this;
    }
    void OnEnable()
    {
        NotificationAnimController.SetBool("isPlaying", true);
    }

    void OnDisable()
    {
        NotificationAnimController.SetBool("isPlaying", false);
        // Coroutines stop when the object deactivates, so the flag is reset here to keep it from
        // staying true. Pending notifications are dropped.
        _notificationQueue = new Queue<Notification>();
        isAnimationPlaying = false;
    }

    void Update()
    {

        if (_notificationQueue.Count > 0 && isAnimationPlaying == false)
        {
            StartCoroutine(NotificationAnimation());
        }

        if (_notificationQueue.Count == 0 && isAnimationPlaying == false)
        {
            // The object deactivates itself when idle, which runs OnDisable. Each push reactivates
            // it before enqueuing.
            gameObject.SetActive(false);
        }
    }

    private Notification GetNotification(NotificationType _type)
    {
        // Single throws unless exactly one entry in Notifications has this type. Each push gets its
        // own copy, so the entry keeps its defaults and queued pushes keep their own values.
        return Notifications.Where(n => n._type == _type).Single().Copy();
    }

    public void PushNotification(NotificationType _type)
    {
        // Activating first lets Update run and drain the queue. If the object was inactive,
        // OnEnable also sets isPlaying.
        gameObject.SetActive(true);
        Notification result = GetNotification(_type);
        // Text-only overloads use size 25, and overloads with an icon use 30.
        result._fontSize = 25;
        _notificationQueue.Enqueue(result);
    }

    public void PushNotification(NotificationType _type, string _name)
    {
        gameObject.SetActive(true);
        Notification result = GetNotification(_type);
        // The icon and static text stay as they are in the template copy.
        result._messageDynamic = _name;
        result._fontSize = 25;
        _notificationQueue.Enqueue(result);
    }

    public void PushNotification(NotificationType _type, string _name, Sprite _icon)
    {
        gameObject.SetActive(true);
        Notification result = GetNotification(_type);
        result._image = _icon;
        result._messageDynamic = _name;
        result._fontSize = 30;
        _notificationQueue.Enqueue(result);
    }

    public void PushNotification(NotificationType _type, string _name, Sprite _icon, string _staticText)
    {
        gameObject.SetActive(true);
        Notification result = GetNotification(_type);
        result._image = _icon;
        result._messageDynamic = _name;
        result._messageStatic = _staticText;
        result._fontSize = 30;
        _notificationQueue.Enqueue(result);
    }

    IEnumerator NotificationAnimation()
    {
        isAnimationPlaying = true;

        // The entry is consumed when its animation starts, not when it finishes.
        Notification result = _notificationQueue.Dequeue();
        NotificationIcon.sprite = result._image;
        NotificationDynamicText.fontSize = result._fontSize;
        NotificationStaticText.text = result._messageStatic;
        NotificationDynamicText.text = result._messageDynamic;
        NotificationAnimController.Play("NotificationPopupAnim", -1, 0);

        // The wait is fixed rather than tied to the clip length. The next entry starts on the
        // first Update after it, and its Play restarts the clip from frame 0.
        yield return new WaitForSeconds(1.55f);

        isAnimationPlaying = false;
    }
}
