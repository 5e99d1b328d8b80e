/*
 * Drifts the camera toward random points inside the current living area while isPatrolling is set.
 * Once the area shrinks to 50 or below, it heads to finalPos at (0,0,-10). Update does the
 * movement each frame. Patrol holds the same logic as a WaitUntil loop that clears the flags when
 * it ends. StartCamPatrol and StopCamPatrol only toggle isPatrolling, while interrupt asks a
 * running patrol to stop and is cleared when consumed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PatrollingCamera : MonoBehaviour
{
    private static PatrollingCamera _instance;

    /// <summary>
    /// Targets keep z at -10, the same depth used for every random target.
    /// </summary>
    private Vector3 finalPos = new Vector3(0, 0, -10);

    public static PatrollingCamera Instance { get { return _instance; } }

    [HideInInspector]
    public bool interrupt;
    public bool isPatrolling;
    /// <summary>
    /// Until a retarget or Patrol sets it, this is the zero vector. A patrol begun through
    /// StartCamPatrol therefore first heads toward the origin until it is within 1 unit, and only
    /// then picks random points.
    /// </summary>
    Vector3 targetPos;
    private void Awake()
    {
        _instance = this;
    }

    void Update()
    {
        if (isPatrolling == true)
        {

            // Speed is 5 units per second. At 60 frames per second that is about 0.083 units per
            // frame, and MoveTowards never overshoots the target.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetPos, 5 * Time.deltaTime);
            // A new target is picked when the camera is within 1 unit of it, has reached the area
            // radius from the origin, or no players remain. For an area of 100, the point lies
            // within radius 100 of the origin.
            if (GameMath.DistanceCalculate(transform.localPosition, targetPos) < 1 || GameMath.DistanceCalculate(transform.localPosition, Vector3.zero) >= GameManager.Instance.CurrentLivingAreaSize || GameManager.Instance.PlayerCount == 0)
            {
                // Random targets are chosen only above 50. At 50 or below, the next check
                // overrides targetPos with finalPos on every frame.
                if (GameManager.Instance.CurrentLivingAreaSize > 50f)
                {
                    targetPos = (Random.insideUnitCircle * GameManager.Instance.CurrentLivingAreaSize);
                    targetPos = new Vector3(targetPos.x, targetPos.y, -10);
                }
            }

            if (GameManager.Instance.CurrentLivingAreaSize <= 50f)
            {
                targetPos = finalPos;
            }

            // Stops only once the area is at most 10 and the camera sits exactly on finalPos, or
            // when interrupt is set; interrupt is cleared so a later StartCamPatrol can resume.
            if ((GameManager.Instance.CurrentLivingAreaSize <= 10f && transform.position == finalPos) || interrupt)
            {
                interrupt = false;
                isPatrolling = false;
            }
        }
    }

    IEnumerator Patrol()
    {
        isPatrolling = true;
        // Patrol picks a random first target straight away instead of starting from the stale
        // targetPos.
        targetPos = (Random.insideUnitCircle * GameManager.Instance.CurrentLivingAreaSize);
        targetPos = new Vector3(targetPos.x, targetPos.y, -10);
        // The predicate runs once per frame, and its side effect is the movement. Returning true
        // ends the wait.
        yield return new WaitUntil(() =>
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetPos, 5 * Time.deltaTime);
            if (GameMath.DistanceCalculate(transform.localPosition, targetPos) < 1 || GameMath.DistanceCalculate(transform.localPosition, Vector3.zero) >= GameManager.Instance.CurrentLivingAreaSize || GameManager.Instance.PlayerCount == 0)
            {
                if (GameManager.Instance.CurrentLivingAreaSize > 50f)
                {
                    targetPos = (Random.insideUnitCircle * GameManager.Instance.CurrentLivingAreaSize);
                    targetPos = new Vector3(targetPos.x, targetPos.y, -10);
                }
            }

            if (GameManager.Instance.CurrentLivingAreaSize <= 50f)
            {
                targetPos = finalPos;
            }

            if ((GameManager.Instance.CurrentLivingAreaSize <= 10f && transform.position == finalPos) || interrupt)
            {
                return true;
            }

            return false;
        });
        // Both flags are cleared after the loop, so a stop caused by interrupt does not leave it
        // set for the next patrol.
        interrupt = false;
        isPatrolling = false;
    }

    public void StartCamPatrol()
    {
        // Only the flag is set. Movement resumes toward whatever targetPos was left from the last
        // run.
        isPatrolling = true;
    }

    public void StopCamPatrol()
    {
        isPatrolling = false;
    }
}
