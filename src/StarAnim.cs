/*
 * Flies a collectible star from a start point to a target along a curved path, then plays its die
 * animation and hides it. SetPositions starts the flight, and Update moves the star each frame.
 * Within 1.5 units of the target the StarAnimation coroutine runs and sets isCompleted for outside
 * code to read.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StarAnim : MonoBehaviour
{
    public bool isAnimationActive;
    public bool isCompleted = false;
    public Animator StarAnimController;
    private Vector3 _endPos;
    private bool isAnimationPlaying;
    /// <summary>
    /// This is the vertical offset of the arc's center. SetPositions sets it to between 20 and 80
    /// in either direction, and the sign decides which side the star curves to.
    /// </summary>
    private float r = 20f;
    private WaitForEndOfFrame wfef = new WaitForEndOfFrame();

    private void OnDisable()
    {
        gameObject.SetActive(false);
        isAnimationActive = false;
        GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        GetComponent<Image>().color = new Color(1, 1, 1, 1);
        isAnimationPlaying = false;
    }

    void Update()
    {
        if (isAnimationActive)
        {

            // The center is worked out again every frame from the current position. Slerp by 4 ×
            // deltaTime then moves the star part of the way; at 60 fps that is about 0.067 of the
            // remaining angle each frame.
            Vector3 center = (transform.position + _endPos) * 0.5F;
            center -= new Vector3(0, r, 0);
            Vector3 riseRelCenter = transform.position - center;
            Vector3 setRelCenter = _endPos - center;
            transform.position = Vector3.Slerp(riseRelCenter, setRelCenter, 4 * Time.deltaTime);
            transform.position += center;

            if (GameMath.DistanceCalculate(transform.position, _endPos) <= 1.5f && !isAnimationPlaying)
            {
                StartCoroutine(StarAnimation());
            }
        }
    }
    public void SetPositions(Vector3 startPos, Vector3 endPos)
    {
        transform.position = startPos;
        _endPos = endPos;
        // This local r hides the field and serves only as a coin toss.
        int r = UnityEngine.Random.Range(0, 2);
        if (r == 0)
        {
            this.r = UnityEngine.Random.Range(20f, 80f);
        }
        else
        {
            this.r = UnityEngine.Random.Range(-20f, -80f);
        }
        isAnimationActive = true;
    }
    public void StopStarAnim()
    {
        gameObject.SetActive(false);
        isAnimationActive = false;
        isCompleted = false;
        transform.position = Vector3.zero;
    }
    IEnumerator StarAnimation()
    {
        isAnimationPlaying = true;
        StarAnimController.Play("CollectibleStarDie", -1, 0);
        yield return wfef;
        // Waiting one frame first lets the Animator enter the new state, so the length read here
        // belongs to the die clip.
        yield return new WaitForSeconds(StarAnimController.GetCurrentAnimatorStateInfo(0).length);
        gameObject.SetActive(false);
        isAnimationActive = false;
        isCompleted = true;
        isAnimationPlaying = false;
    }
}
