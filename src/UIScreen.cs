using UnityEngine;

/// <summary>
/// Base of every screen: activating the screen's object shows it, deactivating hides it.
/// </summary>
public class UIScreen : MonoBehaviour
{
    private void OnEnable()
    {
        ShowScreen();
    }

    private void OnDisable()
    {
        HideScreen();
    }

    protected virtual void ShowScreen()
    {
    }

    protected virtual void HideScreen()
    {
    }
}
