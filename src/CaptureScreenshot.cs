using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Screen captures for sharing: the skin shot, the in-match screenshot and the result card.
/// </summary>
public class CaptureScreenshot : MonoBehaviour
{
    public static CaptureScreenshot instance;

    public SkinshotCanvas skinshotCanvas;

    [HideInInspector] public Texture2D SkinShotTexture;
    [HideInInspector] public Texture2D ScreenshotTexture;

    private WaitForEndOfFrame wfef = new WaitForEndOfFrame();

    private void Awake()
    {
        instance = this;
    }

    public void TakeSkinShoot(int index, Action done)
    {
        skinshotCanvas.SetSkin(index);
        StartCoroutine(SkinShotRoutine(index, done));
    }

    private IEnumerator SkinShotRoutine(int index, Action done)
    {
        // Captured at the end of the frame, once the canvas shows the new skin.
        yield return wfef;
        Texture2D texture = ScreenCapture.CaptureScreenshotAsTexture();
        // Named after the skin so CongratsScreen can tell whether a cached shot matches.
        texture.name = SkinStoreManager.Instance.SkinStore.skins[index].SkinSprites.skinName;
        SkinShotTexture = texture;
        if (done != null)
        {
            done();
        }
    }

    /// <summary>
    /// Fills the result card, then captures it over the match screenshot.
    /// </summary>
    public void TakeScreeshotWithScoreboard(int rank, int kill, int time, Action done)
    {
        ScreenshotScoreboard.Instance.SetScreenshot(rank, kill, time);
        StartCoroutine(ScoreboardShotRoutine(done));
    }

    private IEnumerator ScoreboardShotRoutine(Action done)
    {
        yield return StartCoroutine(TakeScreenshotCoroutine());
        if (done != null)
        {
            done();
        }
    }

    public IEnumerator TakeScreenshotCoroutine()
    {
        yield return wfef;
        ScreenshotTexture = ScreenCapture.CaptureScreenshotAsTexture();
    }
}
