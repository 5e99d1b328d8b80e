/*
 * Wraps the transport layer's analytic manager with fixed event names and parameter keys, so
 * gameplay and UI code send events in one shape. Each log method builds a fresh string-to-object
 * dictionary and sends it under one of the three labels in EventLabel: UI button, UI popup or
 * gameplay player. The user-property and custom-dimension setters pass the raw number together
 * with a threshold table, and the analytic manager does the bucketing. Apart from the constants,
 * the only static state is the public tables and lists below.
 */
using System;
using System.Collections.Generic;

public static class AnalyticUtility
{
    /// <summary>
    /// Sends to every platform through AnalyticPlatform.All. The valued overload below passes no
    /// platform, so the manager decides where that one goes.
    /// </summary>
    public static void SendEvent(string eventName)
    {
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SendEvent(eventName, DalraVo.TransportLayer.AnalyticPlatform.All);
    }
    public static void SendEvent(string eventName,float value)
    {
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SendEvent(eventName, value);
    }

    /// <summary>
    /// Uses the same GD_Player label and StatusType key as the other GD methods; this variant adds
    /// a Stats string and sends value as the event's number rather than as a parameter.
    /// </summary>
    public static void LogGD_PlayerEvent(string statusType, string stats, float value)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["StatusType"] = statusType;
        parameters["Stats"] = stats;
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SendEvent(EventLabel.GDPlayerLabel, parameters, value);
    }

    /// <summary>
    /// In this two-string form the outcome goes under Result, and no number is sent.
    /// </summary>
    public static void LogGD_PlayerEvent(string statusType, string result)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["StatusType"] = statusType;
        parameters["Result"] = result;
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SendEvent(EventLabel.GDPlayerLabel, parameters);
    }
    /// <summary>
    /// Sends StatusType, Stats and SkinName as three string parameters under GD_Player, with no
    /// number.
    /// </summary>
    public static void LogGD_PlayerSkinEvent(string statusType, string stats, string skinName)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["StatusType"] = statusType;
        parameters["Stats"] = stats;
        parameters["SkinName"] = skinName;
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SendEvent(EventLabel.GDPlayerLabel, parameters);
    }

    /// <summary>
    /// With two string arguments, C# picks the (screenType, extra) overload over this one, because
    /// that one needs no default filled in. This overload is reached only when a third string is
    /// passed, and SkinName is then always sent, even when it is empty.
    /// </summary>
    public static void LogUI_ButtonEvent(string screenType, string buttonName, string skinName = "")
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["ScreenType"] = screenType;
        parameters["ButtonName"] = buttonName;
        parameters["SkinName"] = skinName;
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SendEvent(EventLabel.UIButtonLabel, parameters);
    }
    public static void LogUI_ButtonEvent(string screenType, string buttonName, float popupCount)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["ScreenType"] = screenType;
        parameters["ButtonName"] = buttonName;
        // PopupCount is stored as text here, while AdCount in the next overload stays a float, so
        // the two keys reach the manager with different value types.
        parameters["PopupCount"] = popupCount.ToString();
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SendEvent(EventLabel.UIButtonLabel, parameters);
    }
    public static void LogUI_ButtonEvent(string screenType, string buttonName, string adStatus, float adCount)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["ScreenType"] = screenType;
        parameters["ButtonName"] = buttonName;
        parameters["AdStatus"] = adStatus;
        parameters["AdCount"] = adCount;
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SendEvent(EventLabel.UIButtonLabel, parameters);
    }

    /// <summary>
    /// Sends only ScreenType and Extra under UI_Button; LogUI_PopupEvent sends the same two keys
    /// under UI_Popup.
    /// </summary>
    public static void LogUI_ButtonEvent(string screenType, string extra)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["ScreenType"] = screenType;
        parameters["Extra"] = extra;
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SendEvent(EventLabel.UIButtonLabel, parameters);
    }

    public static void LogUI_PopupEvent(string screenType, string extra)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["ScreenType"] = screenType;
        parameters["Extra"] = extra;
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SendEvent(EventLabel.UIPopupLabel, parameters);
    }

    /// <summary>
    /// Logs a player weapon and an enemy weapon side by side under GD_Player, with the status type
    /// chosen by the caller.
    /// </summary>
    public static void LogGD_PlayerWeaponEvent(string statusType, string playerWeapon, string enemyWeapon)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["StatusType"] = statusType;
        parameters["PlayerWeapon"] = playerWeapon;
        parameters["EnemyWeapon"] = enemyWeapon;
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SendEvent(EventLabel.GDPlayerLabel, parameters);
    }

    public static void LogGD_PlayerAchievementEvent(string id, string status)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // StatusType is fixed to "Achievement", so callers pass only the achievement id and its
        // status.
        parameters["StatusType"] = "Achievement";
        parameters["AchievementStatus"] = status;
        parameters["Achievement"] = id;
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SendEvent(EventLabel.GDPlayerLabel, parameters);
    }
    public static void LogGD_PlayerBadgeEvent(float index)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["StatusType"] = "Badge";
        // The index goes in as a boxed float, not as text.
        parameters["Index"] = index;
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SendEvent(EventLabel.GDPlayerLabel, parameters);
    }
    /// <summary>
    /// These are button names meant for the buttonName argument of LogUI_ButtonEvent. Changing one
    /// of these strings changes the name the analytics backend receives for that button.
    /// </summary>
    public static readonly string MainMenuPlay = "UI_Button_MainMenu_Play";
    public static readonly string MainMenuEventPlay = "UI_Button_MainMenu_EasterEventPlay";
    public static readonly string MainMenuStartStronger = "UI_Button_MainMenu_StartStronger";
    public static readonly string MainMenuShareGame = "UI_Button_MainMenu_ShareGameLink";
    public static readonly string MainMenuSkins = "UI_Button_MainMenu_Skins";
    public static readonly string MainMenuAchievement = "UI_Button_MainMenu_Achievement";
    public static readonly string MainMenuLeaderboard = "UI_Button_MainMenu_Leaderboard";
    public static readonly string MainMenuControl = "UI_Button_MainMenu_Control";
    public static readonly string MainMenuTutorial = "UI_Button_MainMenu_Tutorial";
    public static readonly string MainMenuFacebook = "UI_Button_MainMenu_Facebook";
    public static readonly string MainMenuTwitter = "UI_Button_MainMenu_Twitter";
    public static readonly string MainMenuYoutube = "UI_Button_MainMenu_Youtube";
    public static readonly string MainMenuInstagram = "UI_Button_MainMenu_Instagram";
    public static readonly string MainMenuNoAds = "UI_Button_MainMenu_NoAds";
    public static readonly string MainMenuRestoreIAP = "UI_Button_MainMenu_RestoreIAP";
    public static readonly string SkinsFacebook = "UI_Button_SkinScreen_Facebook";
    public static readonly string SkinsTwitter = "UI_Button_SkinScreen_Twitter";
    public static readonly string SkinsYoutube = "UI_Button_SkinScreen_Youtube";
    public static readonly string SkinsInstagram = "UI_Button_SkinScreen_Instagram";
    /// <summary>
    /// These are the event names used as the first argument of every parameterised SendEvent call
    /// above.
    /// </summary>
    public static class EventLabel
    {
        public static readonly string UIButtonLabel = "UI_Button";
        public static readonly string UIPopupLabel = "UI_Popup";
        public static readonly string GDPlayerLabel = "GD_Player";
    }

    /// <summary>
    /// These are the keys of the user properties and custom dimensions set by the methods below.
    /// </summary>
    public static class PropertyLabel
    {
        public static readonly string InterstitialPropertyLabel = "Interstitial";
        public static readonly string RewardedPropertyLabel = "Rewarded";
        public static readonly string RatePropertyLabel = "Rate";
        public static readonly string SocialPropertyLabel = "Social";
        public static readonly string UnlockedSkinPropertyLabel = "UnlockedSkinCount";
        public static readonly string KillPropertyLabel = "Kills";
        public static readonly string VictoryPropertyLabel = "Victory";
        public static readonly string TimePropertyLabel = "Time";

    }
    /// <summary>
    /// Each key names a bucket and its value is the threshold for it. Values rise from 0 to 125,
    /// with Kills_Inf holding the largest. The whole table goes to the manager, which matches a raw
    /// kill count to a key. Because the field is public and not readonly, replacing or editing it
    /// changes every later SetKillDimension call.
    /// </summary>
    public static Dictionary<string, int> KillDimension = new Dictionary<string, int> 
    {
        {"Kills_0",0},
        {"Kills_1",1},
        {"Kills_2",2},
        {"Kills_3",3},
        {"Kills_4",4},
        {"Kills_5",5},
        {"Kills_10",10},
        {"Kills_15",15},
        {"Kills_20",20},
        {"Kills_25",25},
        {"Kills_30",30},
        {"Kills_35",35},
        {"Kills_40",40},
        {"Kills_45",45},
        {"Kills_50",50},
        {"Kills_60",60},
        {"Kills_70",70},
        {"Kills_80",80},
        {"Kills_100",100},
        {"Kills_Inf",125}
    };
    /// <summary>
    /// Victory thresholds step by one from 0 to 15, then jump to 20, 25 and 50, with Victories_Inf
    /// at 100.
    /// </summary>
    public static Dictionary<string, int> VictoryDimension = new Dictionary<string, int>
    {
        {"Victories_0",0},
        {"Victories_1",1},
        {"Victories_2",2},
        {"Victories_3",3},
        {"Victories_4",4},
        {"Victories_5",5},
        {"Victories_6",6},
        {"Victories_7",7},
        {"Victories_8",8},
        {"Victories_9",9},
        {"Victories_10",10},
        {"Victories_11",11},
        {"Victories_12",12},
        {"Victories_13",13},
        {"Victories_14",14},
        {"Victories_15",15},
        {"Victories_20",20},
        {"Victories_25",25},
        {"Victories_50",50},
        {"Victories_Inf",100}
    };
    /// <summary>
    /// Time thresholds start at 5, not 0. They step by 5 up to 60 and then by 10 up to 130, with
    /// Time_Inf at 140. The unit is whatever the caller of SetTimeDimension passes.
    /// </summary>
    public static Dictionary<string, int> TimeDimension = new Dictionary<string, int>
    {
        {"Time_5",5},
        {"Time_10",10},
        {"Time_15",15},
        {"Time_20",20},
        {"Time_25",25},
        {"Time_30",30},
        {"Time_35",35},
        {"Time_40",40},
        {"Time_45",45},
        {"Time_50",50},
        {"Time_55",55},
        {"Time_60",60},
        {"Time_70",70},
        {"Time_80",80},
        {"Time_90",90},
        {"Time_100",100},
        {"Time_110",110},
        {"Time_120",120},
        {"Time_130",130},
        {"Time_Inf",140}
    };
    /// <summary>
    /// These are the thresholds for the rewarded-ad count property. The interstitial list below
    /// holds the same twenty values but is a separate list, so editing one leaves the other
    /// unchanged.
    /// </summary>
    public static List<int> RewardedList = new List<int> { 0, 1, 2, 3, 4, 5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 60, 75, 100, 150, 250 };
    public static List<int> InterstitialList = new List<int> { 0, 1, 2, 3, 4, 5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 60, 75, 100, 150, 250 };
    /// <summary>
    /// AdUtilities calls this after each rewarded reward with the new total; the manager gets the
    /// raw count plus RewardedList.
    /// </summary>
    public static void SetRewardedAdUserProperty(int value)
    {
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SetUserProperty(PropertyLabel.RewardedPropertyLabel, value, RewardedList);
    }
    public static void SetInterstitialAdUserProperty(int value)
    {
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SetUserProperty(PropertyLabel.InterstitialPropertyLabel, value, InterstitialList);
    }
    /// <summary>
    /// Rate and Social take a string as it is, with no threshold list.
    /// </summary>
    public static void SetRateUserProperty(string value)
    {
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SetUserProperty(PropertyLabel.RatePropertyLabel, value);
    }
    public static void SetUnlockedSkinProperty(int value)
    {
        // The unlocked-skin count is sent as its decimal text with no bucketing, so 7 becomes "7";
        // this differs from the ad counts.
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SetUserProperty(PropertyLabel.UnlockedSkinPropertyLabel, value.ToString());
    }
    public static void SetSocialProperty(string value)
    {
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SetUserProperty(PropertyLabel.SocialPropertyLabel, value);
    }
    public static void SetVictoryDimension(int victory)
    {
        // Each dimension setter makes two calls: SetCustomDimension gets the property key, the
        // value and the table, and SetCustomDimension02 gets only the value and the table.
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SetCustomDimension(PropertyLabel.VictoryPropertyLabel, victory, VictoryDimension);
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SetCustomDimension02(victory,VictoryDimension);

    }
    public static void SetKillDimension(int kills)
    {
        // Sends kills through both dimension calls against KillDimension.
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SetCustomDimension(PropertyLabel.KillPropertyLabel, kills, KillDimension);
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SetCustomDimension02(kills, KillDimension);

    }
    public static void SetTimeDimension(int time)
    {
        // Sends time through both dimension calls against TimeDimension.
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SetCustomDimension(PropertyLabel.TimePropertyLabel, time, TimeDimension);
        DalraVo.TransportLayer.TransportLayer.AnalyticManager.SetCustomDimension02(time, TimeDimension);

    }
}
