/*
 * Steers a piece toward another active "piece" object. Each frame, Update turns it smoothly toward
 * the target and moves it forward at walkSpeed until it is within DISTANCE_TO_START_ATTACK. The
 * target is first chosen by GetOpponent during ResetState in Start. It is replaced whenever
 * ObjectFound is broadcast for a different object. Value and suit rank pieces: SetPose compares
 * them with the target's own TurnToFace to choose between an attacking pose and an idle one.
 */
using UnityEngine;

public class TurnToFace : MonoBehaviour
{
    enum AnimationState {
        Idle,
        Searching,
        Walking,
        Running,
        Attacking,
        Dying,
        Defending,
        Dodging
    }
    public Transform _myTransform;
    /// <summary>
    /// Compared with the centre-to-centre world distance. At 0.5 apart the piece keeps moving; at
    /// 0.3 it stops.
    /// </summary>
    private const double DISTANCE_TO_START_ATTACK = .32;
    StartWalking walkingScript;
    /// <summary>
    /// Scales the Slerp fraction. At 1 and 60 fps, each frame covers about 1/60 of the remaining
    /// turn, and Slerp clamps the fraction at 1 on long frames.
    /// </summary>
    public float rotationSpeed = 1f;
    /// <summary>
    /// World units per second along the piece's current forward direction, scaled by
    /// Time.deltaTime.
    /// </summary>
    public float walkSpeed = 100f;
    public int Value = 1;
    /// <summary>
    /// Values start at 1 and rise, so Spades beats every other suit when SetPose falls back to suit
    /// on equal Value.
    /// </summary>
    public enum Suit
    {
        Diamonds = 1,
        Clubs,
        Hearts,
        Spades
    }
    public Suit suit = Suit.Clubs;
    
    AnimationState State = AnimationState.Searching;

    /// <summary>
    /// Every piece shares the one logger, so its level applies to all of them.
    /// </summary>
    private TieredLogger _log = TieredLogger.Instance;
    private ulong id;

    GameObject targetObject;

    void Awake()
    {
        // Cached in Awake, which runs before Start, so the cached transform is ready before the
        // first Update.
        _myTransform = transform;
    }

	// Use this for initialization
	void Start()
    {
        _log.Verbose2(string.Format("Start():Start"));
        walkingScript = gameObject.GetComponent<StartWalking>();
        // Snaps the piece to its parent's position and rotation, so the piece must have a parent
        // transform.
        ResetState(true);
        // The listener is added only after the first reset has picked an initial target.
        Messenger<GameObject>.AddListener("ObjectFound", NewObjectHandler);
        _log.Verbose2(string.Format("Start():End"));
    }

    public void NewObjectHandler(GameObject newObject)
    {
        _log.Verbose2(string.Format("NewObjectHandler({0}):Start", newObject));
        _log.Debug(string.Format("-> NewObjectHandler {0}, other = {1}", gameObject.name, newObject.name));
        // The piece ignores the broadcast for itself so it never targets itself. For any other
        // object, ResetState(false) rescans without moving the piece, and then the newly found
        // object replaces the scan result.
        if (gameObject == newObject) return;
        ResetState(false);
        targetObject = newObject;
        _log.Verbose2(string.Format("NewObjectHandler({0}):End", newObject));
    }

    public void OnTriggerEnter(Collider other)
    {
        _log.Info(string.Format("-> OnTriggerEnter {0}, other = {1}", gameObject.name, other.name));
    }

    public void OnTriggerStay(Collider other)
    {
        _log.Info(string.Format("-> OnTriggerEnter {0}, other = {1}", gameObject.name, other.name));
    }

    public void OnTriggerExit(Collider other)
    {
        _log.Info(string.Format("-> OnTriggerExit {0}, other = {1}", gameObject.name, other.name));
    }

    public void OnCollisionEnter(Collision collision)
    {
        _log.Info(string.Format("-> OnCollisionEnter {0}, other = {1}", gameObject.name, collision));
    }

    public void ResetState(bool resetPosition)
    {
        _log.Verbose2(string.Format("ResetState({0}):Start", resetPosition));
        _log.Debug(string.Format("-> RESET1 {0}, {1}, {2}", gameObject.name, gameObject.transform.position, gameObject.transform.rotation));
        State = AnimationState.Searching;
        // GetOpponent sets targetObject as a side effect. If no other active piece exists,
        // targetObject keeps the value it held before.
        GetOpponent();
        _log.Debug(string.Format("-> Got Opponent for {0} => {1}", gameObject.name, targetObject));
        if(resetPosition)
        {
            gameObject.transform.position = gameObject.transform.parent.position;
            gameObject.transform.rotation = gameObject.transform.parent.rotation;
        }
        _log.Debug(string.Format("-> RESET3 {0}, {1}, {2}", gameObject.name, gameObject.transform.position, gameObject.transform.rotation));
        _log.Verbose2(string.Format("ResetState({0}):End", resetPosition));
    }

    void GetOpponent()
    {
        _log.Verbose2(string.Format("GetOpponent:Start"));
        GameObject[] possibleTargets = GameObject.FindGameObjectsWithTag("piece");     

        string possibleTargetsAsString = string.Empty;

        // targetObject is overwritten on each match, so the last active piece in the tag search's
        // order becomes the target.
        foreach (var target in possibleTargets)
        {
            if (gameObject != target && target.active) {
                possibleTargetsAsString += target.name + ", ";
                targetObject = target;
            }
        }
        if(gameObject == targetObject)
        {
            targetObject = null;
        }
        _log.Verbose2(string.Format("GetOpponent:End"));
    }


    void Update()
    {
        // Nothing turns or moves until a target exists.
        if (targetObject == null)
            return;

        // Smoothly rotate towards the target point.
        _myTransform.rotation = Quaternion.Slerp(_myTransform.rotation, Quaternion.LookRotation(targetObject.transform.position - _myTransform.position), rotationSpeed * Time.deltaTime);

        // Move towards the target
        if (Vector3.Distance(_myTransform.position, targetObject.transform.position) > DISTANCE_TO_START_ATTACK)
        {
            // The step follows the current forward direction, not a straight line to the target,
            // so the path curves while the rotation catches up.
            _myTransform.position = _myTransform.position + (_myTransform.forward * walkSpeed * Time.deltaTime);
        }
    }

    void Update_OLD()
    {
        _log.Verbose2(string.Format("Update():Start"));
        if (targetObject == null)
        {
            Debug.Log("No opponent found.  (targetObject = null)  Exiting Update");
        }
        else
        {
            var targetDistance = walkingScript.GetDistanceToTarget(targetObject);

            // Within attack range, SetPose sets State to Attacking or Idle before the switch acts
            // on it.
            if(targetDistance <= DISTANCE_TO_START_ATTACK)
            {
                SetPose(targetObject);
            }

            _log.Verbose2(string.Format("({3}) {0} -> {1} ({2})", gameObject.name, targetObject.name, State, id));
            switch (State)
            {
                case AnimationState.Searching:
                    if (targetObject == null)
                    {
                        return;
                    }
                    // Searching turns once by the full signed angle, then moves to Walking on the
                    // same pass.
                    var angle = GetLookAngleToPoint(targetObject.transform.position);
                    transform.Rotate(0, angle, 0);
                    _log.Info(string.Format("({1}) -> Rotating {0} ", angle, id));
                    State = AnimationState.Walking;
                    break;
                case AnimationState.Walking:
                    _log.Verbose1(string.Format("({1}) -> Distance to target: {0}", targetDistance, id));
                    walkingScript.StartWalkingAnimation();
                    // Translate defaults to local space, so Vector3.forward moves the piece along
                    // its own facing.
                    transform.Translate(Vector3.forward* Time.deltaTime * walkSpeed);
                    break;
                case AnimationState.Attacking:
                    walkingScript.StartAttackPoseAnimation();
                    break;
                case AnimationState.Idle:
                    walkingScript.StartIdleAnimation();
                    break;
                case AnimationState.Dying:
                    walkingScript.StartDyingAnimation();
                    break;
                default:
                    break;
            }
            id++;
        }

        _log.Verbose2(string.Format("Update():End"));
    }

    void SetPose(GameObject targetObject)
    {
        // A higher Value wins. An equal Value falls back to suit: 5 of Hearts (3) against 5 of
        // Clubs (2) gives Attacking, while the Clubs piece goes Idle. The target must carry a
        // TurnToFace component.
        if (Value > targetObject.GetComponent<TurnToFace>().Value ||
           (Value == targetObject.GetComponent<TurnToFace>().Value &&
           suit > targetObject.GetComponent<TurnToFace>().suit))
        {
            State = AnimationState.Attacking;
        }
        else
        {
            State = AnimationState.Idle;
        }
    }


    void Update_old()
    {
        Debug.DrawRay(transform.position, (Vector3.forward * 10), Color.green);
            
        GetOpponent();

        if (targetObject == null)
            return;

        var dist = GetLookAngleToPoint(targetObject.transform.position);

        // Rotates about the up axis by the angle times deltaTime. At 90 degrees off and 60 fps,
        // that is 1.5 degrees this frame, shrinking as the angle closes.
        transform.Rotate((Vector3.up * Time.deltaTime) * dist);

        // The piece counts as facing the target when it is within a tenth of a degree either way.
        if (dist <= .1f && dist > -.1f)
        {
            // we are facing target.. walk towards it
            if (walkingScript != null)
            {

                var targetDistance = walkingScript.GetDistanceToTarget(targetObject);
                Debug.Log( (string.Format("Distance to target: {0}", targetDistance)));
                if (targetDistance > .5)
                {
                    walkingScript.StartWalkingAnimation();
                    transform.Translate(transform.forward.normalized * Time.deltaTime * walkSpeed);
                }
                else
                {
                    walkingScript.StartIdleAnimation();
                }
            }
        }
        else
        {
            Debug.Log("Not Walking");
        }

        Debug.Log(string.Format("{0} needs to rotate {1} degrees.", gameObject.name, dist));


    }

    /// <summary>
    /// Returns the signed yaw, in degrees, that turns forward toward the target.
    /// </summary>
    float GetLookAngleToPoint(Vector3 targetPosition)
    {
        var tempObj = new GameObject("TempObj");

        // The target is placed at this piece's height, so only the horizontal direction counts.
        tempObj.transform.position = new Vector3(targetPosition.x, transform.position.y, targetPosition.z);

        Vector3 v1 = tempObj.transform.position - transform.position;
        v1 = v1.normalized;

        Destroy(tempObj);

        float theta = Vector3.Dot(v1, transform.forward.normalized);

        // The arccosine of the dot of two unit vectors gives an unsigned angle from 0 to 180
        // degrees.
        float angleInDegrees = Mathf.Acos(theta) * Mathf.Rad2Deg;


        var cross = Vector3.Cross(transform.forward, v1);
        var perp = cross.y;
        // The sign comes from the cross product's y component. With forward (0,0,1) and the target
        // toward (1,0,0), the dot is 0, giving 90 degrees. The cross product is (0,1,0), so the
        // result is +90, and Rotate(0, 90, 0) turns the piece toward +x.
        float dir = perp / Mathf.Abs(perp);

        Debug.Log(dir);

        return (angleInDegrees * dir);


    } 
}
