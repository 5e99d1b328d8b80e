/*
 * Decides when to ask the player to rate the game and keeps its state in PlayerPrefs. That state
 * is the status, the refusal count, the session count at the last refusal and the reminder date.
 * CanShowRate(gameLength) checks these against thresholds in Values.Instance. Yes opens the
 * platform rating page through TransportLayer, and No switches the status to Remind. A menu rate
 * button is shown while the status is None or Remind, and it is rechecked when the session count
 * changes or a popup button is pressed.
 */
using System;
using DalraVo.TransportLayer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the inspector-set thresholds: the sessions needed since the last refusal and the minimum
/// game length. CanShowRate uses one instance for the first prompt and another, laterRate, for
/// reminders.
/// </summary>
[Serializable]
public class RatePopupValues
{

    [SerializeField]
    private int afterSession;
    [SerializeField]
    private int minGameTime;

    public int AfterSession { get { return afterSession; } }
    public int MinGameTime { get { return minGameTime; } }
}

public class RatePopup : MonoBehaviour
{
    public enum RatePopupStatus
    {
        None,
        Showed,
        Remind,
        Ignore

    }
    /// <summary>
    /// The first Awake claims the static instance, which Instance also returns. Later copies
    /// destroy their GameObject.
    /// </summary>
    public static RatePopup instance = null;
    public GameObject panel;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI rateText;
    public Button rateButton;
    public Button noButton;
    public Button rateButtonAtMenu;

    private string title = "Do you enjoy playing?";
    private string message = "Your support with ratings and reviews can help us grow the game.";
    private string rate = "Rate Now";
    private string later = "Later";
    private string no = "No, thanks";

    public static RatePopup Instance
    {
        get { return instance; }
    }

    public int RateSessionCount
    {
        get
        {
            return PlayerPrefs.GetInt("RateSessionCount", 0);
        }
        set
        {
            PlayerPrefs.SetInt("RateSessionCount", value);
        }
    }
    public int RateIgnoreCount
    {
        get
        {
            return PlayerPrefs.GetInt("RateIgnoreCount", 0);
        }
        set
        {
            PlayerPrefs.SetInt("RateIgnoreCount", value);
        }
    }

    public RatePopupStatus RateStatus
    {
        get
        {
            // The status is stored by enum member name and parsed back, with "None" when missing.
            // A stored name that matches no member makes Enum.Parse throw.
            return (RatePopupStatus)Enum.Parse(typeof(RatePopupStatus), PlayerPrefs.GetString("RateStatus", "None"));
        }
        private set
        {
            PlayerPrefs.SetString("RateStatus", value.ToString());
        }
    }

    public String RemindDate
    {
        get
        {
            // The date is written and compared in the same "M/d/yyyy" form, so only calendar-day
            // equality matters.
            return PlayerPrefs.GetString("RemindDate", DateTime.Now.ToString("M/d/yyyy"));
        }
        set
        {
            PlayerPrefs.SetString("RemindDate", value);
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        titleText.text = title;
        rateText.text = rate;

        rateButton.onClick.AddListener(() =>
        {
            RateStatus = RatePopupStatus.Showed;
            AnalyticUtility.SendEvent("UI_Button_RateAppPopup_Yes");
            AnalyticUtility.LogUI_ButtonEvent("RateAppPopup", "Yes");
            // After the status becomes Showed, the parameterless CanShowRate is false, so this
            // call leaves the menu button as it is.
            Utils_OnSessionCountChanged();
            OpenRatePage();
            HidePopup();
        });

        noButton.onClick.AddListener(() =>
        {
            RateIgnoreCount++;
            RateStatus = RatePopupStatus.Remind;
            // Records the session at refusal. If the player refuses at session 5 and
            // laterRate.AfterSession is 3, a reminder is possible from session 8, on a later day.
            RateSessionCount = Utils.instance.SessionCount;
            AnalyticUtility.SendEvent("UI_Button_RateAppPopup_No");
			AnalyticUtility.LogUI_ButtonEvent("RateAppPopup", "No");
            RemindDate = DateTime.Now.ToString("M/d/yyyy");
            // Remind keeps the parameterless CanShowRate true, so the menu button appears.
            Utils_OnSessionCountChanged();
            HidePopup();
        });

        if (rateButtonAtMenu != null)
        {
            rateButtonAtMenu.onClick.AddListener(() =>
            {
                RateStatus = RatePopupStatus.Showed;
                AnalyticUtility.SendEvent("UI_Button_MainMenu_RateApp");
                AnalyticUtility.LogUI_ButtonEvent("MainMenu", "RateApp");
                // The status was just set to Showed, so this always hides the menu button.
                if (RateStatus == RatePopupStatus.Showed)
                {
                    rateButtonAtMenu.gameObject.SetActive(false);
                }
                OpenRatePage();
            });
        }
    }

    private void OnEnable()
    {
        Utils.OnSessionCountChanged += Utils_OnSessionCountChanged;
    }

    private void OnDisable()
    {
        Utils.OnSessionCountChanged -= Utils_OnSessionCountChanged;
    }

    private void Utils_OnSessionCountChanged()
    {
        if (rateButtonAtMenu != null && CanShowRate())
        {
            rateButtonAtMenu.gameObject.SetActive(true);
        }
    }

    public void ShowPopup()
    {
        panel.SetActive(true);
        // The status becomes Showed as soon as the popup opens. Pressing No later overwrites it
        // with Remind.
        RateStatus = RatePopupStatus.Showed;

    }

    public void HidePopup()
    {
        panel.SetActive(false);
    }

    public bool CanShowRate(float gameLength)
    {
        // After two refusals, this overload always returns false.
        if (RateIgnoreCount < 2)
        {
            // The first prompt needs status None, a game strictly longer than MinGameTime, and at
            // least AfterSession sessions past RateSessionCount, which starts at 0.
            if (RateStatus == RatePopupStatus.None && gameLength > Values.Instance.rate.MinGameTime && Utils.instance.SessionCount - RateSessionCount >= Values.Instance.rate.AfterSession)
            {
                return true;
            }
            else if (RateStatus == RatePopupStatus.Remind && gameLength > Values.Instance.laterRate.MinGameTime && Utils.instance.SessionCount - RateSessionCount >= Values.Instance.laterRate.AfterSession)
            {
                // A reminder also needs a different calendar day from the refusal.
                if (!RemindDate.Equals(DateTime.Now.ToString("M/d/yyyy")))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool CanShowRate()
    {
        // This overload checks only the status and ignores game length, session counts and
        // refusals.
        if (RateStatus == RatePopupStatus.None || RateStatus == RatePopupStatus.Remind)
        {
            return true;
        }

        return false;
    }

    private void OpenRatePage()
    {
        TransportLayer.RatingSystem.Rate();
    }
}
