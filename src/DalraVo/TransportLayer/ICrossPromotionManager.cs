/*
 * Contract for a cross-promotion ad source: initialize with a host and config, request by session,
 * then query or show; events report load or failure.
 */
using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public interface ICrossPromotionManager
    {
        event Action<Texture2D> OnCrossPromotionLoaded;
        event Action OnCrossPromotionFailed;
        void Initialize(MonoBehaviour container, CrossPromotionConfig config);
        void RequestAd(int session);
        bool IsAdLoaded();
        bool IsAdShowed();
        Texture2D GetAdTexture();
        void ShowStorePage(int session);
    }
}
