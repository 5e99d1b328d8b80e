/*
 * Holds one inventory slot for a single power-up type and counts how many are held. The label
 * shows the number only above 1, so 0 or 1 leaves it blank. IncreaseCount bumps the count and
 * shows the object, and ResetItem zeroes it and hides the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUpItem : MonoBehaviour
{
    [SerializeField]
    private PowerUpType powerUpType;
    public PowerUpType PowerUpType { get { return powerUpType; } }

    public Text countText;
    private int count;

    public int Count
    {
        get
        {
            return count;       
        }

        private set
        {
            count = value;
            // A count of 1 shows an empty label, and 2 shows "2".
            if (count > 1)
            {
                countText.text = count.ToString();
            }
            else
            {
                countText.text = string.Empty;
            }
        }
    }

    public void IncreaseCount()
    {
        Count += 1;

        if( gameObject.activeSelf == false )
        {
            gameObject.SetActive(true);
        }
    }

    public void ResetItem()
    {
        Count = 0;
        gameObject.SetActive(false);
    }
}
