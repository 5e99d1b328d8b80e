/*
 * Scene singleton that owns the star currency and links it with achievements. A collected
 * achievement reward is earned as stars. Every star change is checked against TotalStarCount
 * achievements using the new total and then broadcast again through OnStarCurrencyChanged.
 * Example: with 40 stars, collecting a 20-star reward saves 60, checks star achievements with 60,
 * and announces 60.
 */
using UnityEngine;

namespace DalraVo.Currency
{
    public class CurrencyManager : MonoBehaviour
    {
        private static CurrencyManager instance;
        private StarCurrency starCurrency;

        public static CurrencyManager Instance { get { return instance; } }
        public StarCurrency StarCurrency => starCurrency;

        public delegate void CurrencyChangeAction(int amount);
        public static event CurrencyChangeAction OnStarCurrencyChanged;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                DestroyImmediate(gameObject);
            }

            this.starCurrency = new StarCurrency();
        }

        /// <summary>
        /// Awake runs before OnEnable, so starCurrency already exists when subscribing here.
        /// </summary>
        private void OnEnable()
        {
            this.starCurrency.OnCurrencyChanged += Handle_StarCurrencyChanges;
            Achievement.AchievementSystem.OnAchievementCollected += Handle_AchievementCollected;
        }

        private void OnDisable()
        {
            this.starCurrency.OnCurrencyChanged -= Handle_StarCurrencyChanges;
            Achievement.AchievementSystem.OnAchievementCollected -= Handle_AchievementCollected;
        }

        private void Handle_StarCurrencyChanges(int amount)
        {
            // TotalStarCount achievements are measured against the new total, not against the size
            // of the change.
            Achievement.AchievementSystem.Instance.CheckAchievement(Achievement.AchievementType.TotalStarCount, amount);

            if (OnStarCurrencyChanged != null)
            {
                OnStarCurrencyChanged(amount);
            }
        }

        private void Handle_AchievementCollected(string name, string description,int amount)
        {
            starCurrency.Earn(amount);
        }
    }
}
