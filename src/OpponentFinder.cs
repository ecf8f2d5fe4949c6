/*
 * Runs a per-piece search state machine as a coroutine that advances one step each frame. Awake
 * subscribes to Messenger events and sets the state to Init. The first step moves to Searching,
 * which scans every frame for another eligible "piece" until one turns up, then calls FoundOther
 * on this object's scripts and stays in Found. An ObjectLost broadcast for any object sends it to
 * Lost, which goes back to Searching on the next frame. ResetState restarts from Init only when
 * the broadcast names this object.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class OpponentFinder : MonoBehaviour
{
    enum SearchState {
        Init,
        Searching,
        Found,
        Lost
    }

    SearchState mySearchState;

    void Awake() {
        Messenger<GameObject>.AddListener("ObjectLost", GameObjectLost);
        Messenger<GameObject>.AddListener("ResetState", ResetState);

        mySearchState = SearchState.Init;
    }

    void ResetState(GameObject other) {
        if (other == this.gameObject) {
            mySearchState=SearchState.Init;
        }
    }

    /// <summary>
    /// The lost object is not checked, so every finder starts a new search whenever any piece is
    /// lost.
    /// </summary>
    void GameObjectLost(GameObject other) {
        mySearchState = SearchState.Lost;
    }

    GameObject GetOpponent()
    {
        GameObject opponent = null;

        var possibleTargets = GameObject.FindGameObjectsWithTag("piece");     
        var possibleTargetNames = possibleTargets.Select(x => x.name).ToArray();

        Debug.Log(string.Format("In {0} found -> {1}", this.gameObject.name, string.Join(", ", possibleTargetNames)));
        
        var possibleTargetsAsString = string.Empty;

        // opponent is overwritten on each match, so the last eligible piece in tag-search order is
        // returned; with A, B and C all eligible, C wins.
        foreach (var target in possibleTargets)
        {
            // A finder that is dead, or Stopped after dying, picks no one, and Stopped targets are
            // filtered out.
            if (this.gameObject != target && target.active && this.gameObject.GetComponent<NewMovement>().MyState != State.Death && this.gameObject.GetComponent<NewMovement>().MyState != State.Stopped && target.GetComponent<NewMovement>().MyState != State.Stopped) {
                possibleTargetsAsString += target.name + ", ";
                opponent = target;
            }
        }

        if (this.gameObject == opponent)
        {
            opponent = null;
        }
        
        return opponent;
    }

    void Start()
    {
        StartCoroutine("FSM");
    }

    public IEnumerator FSM()
    {
        while (true)
        {
            switch (mySearchState)
            {
                case SearchState.Init:
                    Init();
                    break;
                case SearchState.Searching:
                    Searching();
                    break;
                case SearchState.Found:
                    Found();
                    break;
                case SearchState.Lost:
                    Lost();
                    break;
                default:
                    Searching();
                    break;                 
            }
            // Yielding null resumes the loop on the next frame, so at most one state handler runs
            // per frame.
            yield return null; 
        }
    }

    void Init() {
        mySearchState = SearchState.Searching;
    }

    void Searching()
    {
        Debug.Log(string.Format("Entered Searching mode in {0} - calling GetOpponent", this.gameObject.name));
        var currentOpponent = GetOpponent();
        var currentOpponentName = currentOpponent == null
                                      ? "null"
                                      : currentOpponent.name;
        Debug.Log(string.Format("Called GetOpponent {0} - returned {1}", this.gameObject.name, currentOpponentName));

        // With no candidate the state stays Searching, and the scan repeats next frame.
        if (currentOpponent == null) return;
        Debug.Log(string.Format("Not null in {0} ", this.gameObject.name));
        
        // SendMessage calls FoundOther on every script of this GameObject, passing the chosen
        // piece.
        this.SendMessage("FoundOther", currentOpponent);
        mySearchState = SearchState.Found;
    }

    void Found()
    {
        
    }

    void Lost()
    {
        mySearchState = SearchState.Searching;
    }
}
