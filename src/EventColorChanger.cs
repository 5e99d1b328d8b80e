/*
 * Recolors the first matching Image, TextMeshProUGUI, TextMesh or SpriteRenderer on this object
 * each time GameManager raises OnGameStart. It uses EventUiColor while
 * GameManager.Instance.isEventPlayActive is true, and white otherwise. The handler is subscribed
 * only while the object is enabled, so a disabled object keeps its last color until it is enabled
 * again and the next game starts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EventColorChanger : MonoBehaviour
{
    Color defaultColor;
    public Color EventUiColor;

    void OnEnable()
    {
        GameManager.OnGameStart += ChangeColor;
    }

    void OnDisable()
    {
        GameManager.OnGameStart -= ChangeColor;
    }
    void Awake()
    {
        // The default is fixed to white in Awake rather than read from the component, so the
        // non-event branch writes white whatever color was set in the editor.
        defaultColor = Color.white;
    }

    void ChangeColor()
    {
        if( GameManager.Instance.isEventPlayActive )
        {
            // The checks run in a fixed order and only the first component found is recolored. For
            // example, an object with both an Image and a TextMeshProUGUI gets only its Image
            // changed. An object with none of the four is left as it is.
            if(GetComponent<Image>())
            {
                GetComponent<Image>().color = EventUiColor;
            }
            else if (GetComponent<TextMeshProUGUI>())
            {
                GetComponent<TextMeshProUGUI>().color = EventUiColor;
            }
            else if(GetComponent<TextMesh>())
            {
                GetComponent<TextMesh>().color = EventUiColor;
            }
            else if (GetComponent<SpriteRenderer>())
            {
                GetComponent<SpriteRenderer>().color = EventUiColor;
            }
        }
        else
        {
            if (GetComponent<Image>())
            {
                GetComponent<Image>().color = defaultColor;
            }
            else if (GetComponent<TextMeshProUGUI>())
            {
                GetComponent<TextMeshProUGUI>().color = defaultColor;
            }
            else if (GetComponent<TextMesh>())
            {
                GetComponent<TextMesh>().color = defaultColor;
            }
            else if (GetComponent<SpriteRenderer>())
            {
                GetComponent<SpriteRenderer>().color = defaultColor;
            }
        }
    }
}
