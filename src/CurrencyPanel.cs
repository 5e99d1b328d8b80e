using DalraVo.Currency;
using TMPro;
using UnityEngine;

/// <summary>
/// Star counter of the achievement screen; its Animator, on the same object, plays the change
/// animation.
/// </summary>
public class CurrencyPanel : MonoBehaviour
{
    public TextMeshProUGUI starText;

    private void OnEnable()
    {
        CurrencyManager.OnStarCurrencyChanged += Handle_StarCurrencyChanged;
    }

    private void OnDisable()
    {
        CurrencyManager.OnStarCurrencyChanged -= Handle_StarCurrencyChanged;
    }

    public void ShowPanel()
    {
        starText.text = CurrencyManager.Instance.StarCurrency.TotalAmount.ToString();
    }

    private void Handle_StarCurrencyChanged(int amount)
    {
        ShowPanel();
    }
}
