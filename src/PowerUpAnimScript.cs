/*
 * Shows collected power-ups one type at a time. ShowPowerUp appends to a list, and Update starts
 * the PowerUps coroutine whenever the list has items and nothing is playing. The coroutine takes
 * the first type, counts and removes every entry of that type, shows its icon, message and count
 * for 1.5 seconds, then hides the canvas and fires onComplete with the type and count. Icons and
 * messages come from powerUpIconMap, which Awake builds. Disabling the object clears the pending
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpAnimScript : MonoBehaviour
{
    private static PowerUpAnimScript _instance;

    public static PowerUpAnimScript Instance { get { return _instance; } }

    public Action<PowerUpType, int> onComplete;
    public RectTransform PowerUpIcon;

    public TextMeshProUGUI PowerUpDescription;

    public TextMeshProUGUI PowerUpCount;

    public Animator PowerUpAnimController;

    public CanvasGroup _canvas;

    public PowerUpsIcons[] powerUpIcons;

    /// <summary>
    /// The first entry per type wins and later duplicates in powerUpIcons are skipped. A type with
    /// no entry throws KeyNotFoundException when shown.
    /// </summary>
    Dictionary<PowerUpType, PowerUpsIcons> powerUpIconMap = new Dictionary<PowerUpType, PowerUpsIcons>();

    List<PowerUpType> _powerUpsQueue = new List<PowerUpType>();

    bool isAnimationPlaying;

    private void FireOnComplete(PowerUpType p, int c)
    {
        if (onComplete != null)
            onComplete(p, c);
    }

    private void Awake()
    {
        _instance = this;

        if(powerUpIcons.Length > 0)
        {
            foreach( var powerUpIcon in powerUpIcons )
            {
                if( powerUpIconMap.ContainsKey( powerUpIcon.Type ) == false )
                {
                    powerUpIconMap.Add(powerUpIcon.Type, powerUpIcon);
                }
            }
        }
    }

    private void OnEnable()
    {
        PowerUpAnimController.SetBool("isPlaying", true);
        PowerUpIcon.gameObject.SetActive(true);
        PowerUpDescription.gameObject.SetActive(true);
        // Alpha 0 keeps the panel invisible until a power-up is actually displayed.
        _canvas.alpha = 0;
    }

    private void OnDisable()
    {
        // Rewinds TakePowerUpAnim to its first frame before the animator is switched off.
        PowerUpAnimController.Play("TakePowerUpAnim", 0, 0);
        PowerUpAnimController.SetBool("isPlaying", false);
        _powerUpsQueue = new List<PowerUpType>();
        isAnimationPlaying = false;
        _canvas.alpha = 0;
    }

    void Update()
    {

        if (_powerUpsQueue.Count > 0 && isAnimationPlaying == false)
        {
            StartCoroutine(PowerUps());
        }
    }

    public void ShowPowerUp(PowerUpType p)
    {
        _powerUpsQueue.Add(p);
    }

    IEnumerator PowerUps()
    {
        PowerUpAnimController.SetBool("isPlaying", true);
        isAnimationPlaying = true;
        PowerUpType p = _powerUpsQueue.First();
        _canvas.alpha = 1;
        PowerUpIcon.GetComponent<Image>().sprite = powerUpIconMap[p].Icon;
        PowerUpDescription.text = powerUpIconMap[p].Message;
        // For the list [A, B, A], p is A, the count is 2 and both A entries are removed, leaving
        // [B]. B is then shown next with a count of 1.
        int powerupCount = _powerUpsQueue.Count(x => x == p);
        PowerUpCount.text = powerupCount.ToString();
        PowerUpAnimController.Play("TakePowerUpAnim", 0, 0);

        // ToList copies the matches first, so removing from _powerUpsQueue does not change the
        // sequence being enumerated.
        foreach (PowerUpType c in _powerUpsQueue.Where(x => x == p).ToList())
        {
            _powerUpsQueue.Remove(c);
        }
        yield return new WaitForSeconds(1.5f);
        _canvas.alpha = 0;
        isAnimationPlaying = false;
        PowerUpAnimController.SetBool("isPlaying", false);
        // Fires after the canvas is hidden, passing the batched count rather than 1 per pickup.
        FireOnComplete(p, powerupCount);
    }
}
