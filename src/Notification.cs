using System;
using UnityEngine;

public enum NotificationType
{
    Kill,
    Achievement
}

/// <summary>
/// One notification kind; NotificationSystem fills its dynamic parts on each push.
/// </summary>
[Serializable]
public class Notification
{
    public NotificationType _type;
    public Sprite _image;
    public string _messageStatic;
    public string _messageDynamic;
    public int _fontSize;

    public Notification Copy()
    {
        return (Notification)MemberwiseClone();
    }
}
