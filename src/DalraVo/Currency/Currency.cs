/*
 * Base type for a persistent in-game currency. Init loads the balance from PlayerPrefs under
 * "Currency_" plus the id. Every change goes through SetTotalAmount, which saves the new total and
 * then passes it to OnCurrencyChanged. Subclasses call Init from their constructor.
 */
using System;
using UnityEngine;

namespace DalraVo.Currency
{
    public class Currency
    {
        protected string name;
        protected string id;
        protected string saveTag;
        protected int totalAmount;
        public string Name => name;
        public int TotalAmount => totalAmount;

        public Action<int> OnCurrencyChanged;

        protected void Init(string name, string id)
        {
            this.name = name;
            this.id = id;
            this.saveTag = string.Format("Currency_{0}", id);
            this.totalAmount = PlayerPrefs.GetInt(saveTag, 0);
        }

        public virtual void Earn(int amount)
        {
            SetTotalAmount(totalAmount + amount);
        }

        /// <summary>
        /// Spending the exact balance is allowed and leaves 0. A larger amount changes nothing and
        /// returns false.
        /// </summary>
        public virtual bool Spend(int amount)
        {
            if (CanSpend(amount))
            {
                SetTotalAmount(totalAmount - amount);
                return true;
            }
            else
            {
                return false;
            }
        }

        protected bool CanSpend(int amount)
        {
            if (amount > this.totalAmount)
            {
                return false;
            }
            return true;
        }

        protected virtual void SetTotalAmount(int amount)
        {
            this.totalAmount = amount;
            PlayerPrefs.SetInt(saveTag, this.totalAmount);

            if (OnCurrencyChanged != null)
            {
                OnCurrencyChanged(totalAmount);
            }
        }
    }
}
