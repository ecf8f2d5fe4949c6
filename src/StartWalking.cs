/*
 * Switches the legacy Animation component between named clips. It remembers the last requested
 * state, so repeated calls, such as one per frame, do not restart the cross-fade.
 */
using UnityEngine;

public class StartWalking : MonoBehaviour
{
    enum WalkingState
    {
        Idle,
        Walking,
        Running,
        Posed,
        Dying
    }

    /// <summary>
    /// Defaults to Idle, the first enum value, so a first StartIdleAnimation call plays nothing.
    /// </summary>
    private WalkingState _walkingState;

    // Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

    public float GetDistanceToTarget(GameObject target)
    {
        // Straight-line world distance, including any height difference.
        return (target.transform.position - transform.position).magnitude;
    }

    public void StartWalkingAnimation()
    {
        if (_walkingState != WalkingState.Walking)
        {
            animation.CrossFade("Walk");
            _walkingState = WalkingState.Walking;
        }
    }

    public void StartIdleAnimation()
    {
        if (_walkingState != WalkingState.Idle)
        {
            animation.CrossFade("Idle");
            _walkingState = WalkingState.Idle;
        }
    }

    public void StartDyingAnimation()
    {
        if (_walkingState != WalkingState.Dying)
        {
            animation.CrossFade("Death");
            _walkingState = WalkingState.Dying;
        }
    }

    public void StartRunningAnimation()
    {
        if (_walkingState != WalkingState.Running)
        {
            animation.CrossFade("Run");
            _walkingState = WalkingState.Running;
        }
    }

    public void StartAttackPoseAnimation()
    {
        if (_walkingState != WalkingState.Posed)
        {
            animation.CrossFade("Attack");
            _walkingState = WalkingState.Posed;
        }
    }

    public void StopAllAnimation()
    {
        // Stops clips without changing _walkingState, so a later call that asks for the remembered
        // state still skips its cross-fade.
        animation.Stop();
    }

}
