using UnityEngine;
using System.Collections;

[RequireComponent( typeof(Rigidbody) )]
[RequireComponent( typeof(CharacterController) )]
[RequireComponent( typeof(OpponentFinder) )]
[RequireComponent( typeof(CollisionDetection) )]
[RequireComponent( typeof(StartWalking) )]
[RequireComponent( typeof(CardIdentification) )]

public class NewMovement : MonoBehaviour {

    /// <summary>
    /// Set only by FoundOther, and decides whether this piece attacks or waits at the target.
    /// </summary>
    private bool winner = false;

    public GameObject weapon;
    public State MyState;
    State NextState;
    public GameObject targetObject;
    CharacterController _controller;
    Transform _myTransform;
    public float moveSpeed = 0.95f;
    public float rotationSpeed = 1.0f;
    public float attackDistance = 4.0f;

    // Use this for initialization
    void Awake()
    {
        _controller = GetComponent<CharacterController>();

        _myTransform = transform;

        // Once lets FinishAttack use isPlaying to tell when the strike is over.
        animation["death"].wrapMode = WrapMode.Once;
        animation["strike"].wrapMode = WrapMode.Once;

        // Each call multiplies scale, moveSpeed and attackDistance again, so the factor compounds
        // if this runs twice while a PieceScaleFactor is found. A piece with no parent yet, as
        // CreatePiece instantiates it, is left as it is here and scaled once it is parented.
        SetPieceScaleFactor();
        MyState = State.Init;

        // Fires for every found object, and ResetState ignores all but this one.
        Messenger<GameObject>.AddListener("ObjectFound", ResetState);

    }

    void SetCardIdentification()
    {
        // Copies the value from the card this piece is parented to, so it needs that parent and
        // its Identification child.
        CardIdentification cardID = transform.parent.Find("Identification").GetComponent<CardIdentification>();

        CardIdentification thisCardID = GetComponent<CardIdentification>();
        thisCardID.suit = cardID.suit;
        thisCardID.faceValue = cardID.faceValue;
    }

    // Just as an FYI, this function is here because the Vuforia transforms masked this class'
    // ability to properly scale itself.
    public void SetPieceScaleFactor()
    {
        Transform pieceScaleFactorParent = (_myTransform.parent == null)? null : _myTransform.parent.Find("PieceScaleFactor");
        PieceScaleMultiplier pieceScaleMulti = (pieceScaleFactorParent == null)? null : pieceScaleFactorParent.GetComponent<PieceScaleMultiplier>();

        if(pieceScaleMulti == null)
        {
            return;
        }

        float pieceScaleFactor = pieceScaleMulti.Scale;
        // For example, local scale 0.01 with Scale 2 gives 0.02, attackDistance 4 gives 8, and
        // moveSpeed 0.95 gives 1.9.
        gameObject.transform.localScale = new Vector3(_myTransform.localScale.x * pieceScaleFactor,
            _myTransform.localScale.y * pieceScaleFactor,
            _myTransform.localScale.z * pieceScaleFactor);

        attackDistance *= pieceScaleFactor;
        moveSpeed *= pieceScaleFactor;
    }	

	// Use this for initialization
	public void Start () {
        // we need to set the card identification properly, but I don't know why
        // it doesn't get set in 'Awake', so have to do it in 'Start'
        SetCardIdentification();
        StartCoroutine(FSM());
	}

    // this is how conditions are met for a change in state
    public IEnumerator FSM()
    {
        // Runs one state step per frame. Attacked and ResetState also change MyState from outside.
        while (true)
        {
            // These are the core states.
            // They need changed and assigned by someone else other than the player.
            switch (MyState)
            {
                case State.Init:
                    Init();
                    break;
                case State.Idle:
                    Idle();
                    break;
                case State.Walk:
                    Walk();
                    break;
                case State.Return:
                    ReturnToStart();
                    break;
                case State.Death:
                    Death();
                    break;
                case State.Attack:
                    Attack();
                    break;
                case State.FinishAttack:
                    FinishAttack();
                    break;
                case State.Stopped:
                    Stopped();
                    break;
                default:
                    Idle();
                    break;
            }

            yield return null;
        }
    }

    // Update is called once per frame
    void Update () {

    }

    // the INIT state puts the instance of this card into its initial position
    void Init()
    {
        // Snaps back onto the card before walking again.
        transform.localPosition = Vector3.zero;
        MyState = State.Walk;
    }

    // the IDLE state is entered primarily when the card cannot act in the next defined way
    void Idle()
    {
        animation.CrossFade("idle");
    }

    // the WALK state tells the card to move towards another card on the player field
    void Walk()
    {
        // Stays put until FoundOther supplies a target.
        if (targetObject == null)
            return;


        // A Slerp factor of 1 turns straight to face the target in one step.
        _myTransform.rotation = Quaternion.Slerp(_myTransform.rotation, Quaternion.LookRotation(targetObject.transform.position - _myTransform.position), 1);
        animation.CrossFade("walk");
        _controller.Move(_myTransform.TransformDirection(Vector3.forward) * moveSpeed * Time.deltaTime);

        // check attack distance
        if ((targetObject.transform.position - _myTransform.position).magnitude <= attackDistance)
        {
            // Only the winner attacks, and the other piece idles until its trigger calls Attacked.
            if (winner)
            {
                MyState = State.Attack;
            }
            else
            {
                MyState = State.Idle;
            }
        }
    }

    // the ATTACK state tells the card to try to collide with another card (a hack, I know)
    void Attack()
    {
        animation.CrossFade("strike");
        MyState = State.FinishAttack;
    }

    // the FINISH ATTACK is when the card 'completes' its attack and is ready for another to attack it
    void FinishAttack()
    {
        if (animation.isPlaying)
            return;

        // Cleared so the next Walk does not head for the old target.
        targetObject = null;
        MyState = State.Return;
    }

    // When a card 'dies' it is because it lost a game of <insert other card game> I suppose
    void Death()
    {
        animation.CrossFade("death");
        // Stopped does nothing and Attacked ignores it, so only ResetState for this object brings
        // the piece back to Init.
        MyState = State.Stopped;
    }

    // the RETURN TO START position is needed so we can reset the cards position after a card game has ended.
    void ReturnToStart()
    {
        Transform parentTrans = transform.parent;

        _myTransform.rotation = Quaternion.Slerp(_myTransform.rotation,
            Quaternion.LookRotation(parentTrans.position - _myTransform.position), 1);


        animation.CrossFade("walk");

        float toDestination = (parentTrans.position - _myTransform.position).magnitude;

		// If the rigid body gets too close, then we just set the position of the card in question
		// This is the crude way we are avoiding the camera 'snapping' the player cards into place because the distance to the
		// target and move speed is constant, but the move speed values do not have a delta applied to them.
		if(toDestination < moveSpeed * Time.deltaTime)
		{
			// Snapping when less than one frame's step remains keeps the piece from passing the
			// card.
			_myTransform.position = parentTrans.position;
		}
		else
		{
        	_controller.Move(_myTransform.TransformDirection(Vector3.forward) * moveSpeed * Time.deltaTime);
		}


        Vector3 destinationVector = parentTrans.position - _myTransform.position;

        // this is an ugly hack.  My laziness shows that I created this game.  My pride is that it works.
        if (destinationVector.magnitude <= .1)
        {
            // Within 0.1 units counts as home, and the ResetState broadcast needs no listener.
            animation.CrossFade("idle");
            MyState = State.Init;
            // this is a hope that the listeners are nice and do their job.
            Messenger<GameObject>.Broadcast("ResetState", gameObject, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    // the STOPPED AND STATE is just to stop it
    void Stopped()
    {

    }

    // I might be my own worst enemy for coding standards.
    void Attacked (Collider other)  
    {
        // We are blessed by the gods of winning.
        if (winner)
        {
            // A winner never dies from a collision.
            return;
        }

        // it cannot be a direct parent because there is an anchor the card sits on top of (see RootNode)
        GameObject collided = other.transform.root.gameObject;

        // cards do not collide with themselves.  
        // dead cards do not collide (because only the one card can die)
        // and cards that have 'finished' go into other states while the winning card does the colliding
        if ((collided != gameObject) && (MyState != State.Death) && (MyState != State.Stopped))
        {
            // Self hits and pieces already dead or stopped are ignored, so death is entered only
            // once.
            MyState = State.Death;
        }
    }

    // Just resets the old state
    public void ResetState(GameObject foundObj)
    {
        if (foundObj != gameObject)
        {
            return;
        }

        MyState = State.Init;
    }

    // This is the one way that this card can be found
    public void FoundOther(GameObject other)
    {
        // The comparison is strictly greater, so on equal values both pieces lose and both stop at
        // Idle.
        this.winner = (this.GetComponent<CardIdentification>().GetOverallValue() > other.GetComponent<CardIdentification>().GetOverallValue());
        this.targetObject = other;
    }
}
