/*
 * Shows or hides a tracked target's content as its tracking status changes. A detected or tracked
 * status makes every child renderer visible, reactivates each direct child tagged with "piece",
 * sets its NewMovement state to Init and broadcasts ObjectFound. Any other status hides the
 * renderers, sets those pieces to Stopped and broadcasts ObjectLost.
 */
using UnityEngine;

public class PieceTrackableEvents : MonoBehaviour, ITrackableEventHandler
{
    private TrackableBehaviour mTrackableBehaviour;

    public Vector2 textPosition = new Vector2(10, 10);

    void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
        // Runs even when no TrackableBehaviour is present, so pieces start hidden and stopped
        // until the first detection.
        OnTrackingLost();
    }

    void OnGUI()
    {

    }

    public void OnTrackableStateChanged(
        TrackableBehaviour.Status previousStatus,
        TrackableBehaviour.Status newStatus)
    {
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED)
        {
            OnTrackingFound();
        }
        else
        {
            OnTrackingLost();
        }
    }

    private void OnTrackingFound()
    {
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>();

        // Enable rendering:
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = true;
        }

        foreach (Transform child in transform)
        {
            // Only direct children are checked, and any tag that contains "piece" qualifies.
            if (child.tag.Contains("piece"))
            {
                // The piece is reactivated before the broadcast, so listeners that skip inactive
                // objects can pick it.
                child.gameObject.SetActiveRecursively(true);
                child.GetComponent<NewMovement>().MyState = State.Init;
                Messenger<GameObject>.Broadcast("ObjectFound", child.gameObject, MessengerMode.DONT_REQUIRE_LISTENER);
            }
        }
    }

    private void OnTrackingLost()
    {
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>();

        // Disable rendering:
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = false;
        }

        foreach (Transform child in transform)
        {
            if (child.tag.Contains("piece"))
            {
                child.GetComponent<NewMovement>().MyState = State.Stopped;
                Messenger<GameObject>.Broadcast("ObjectLost", child.gameObject, MessengerMode.DONT_REQUIRE_LISTENER);
            }
        }
    }
}
