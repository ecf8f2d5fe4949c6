/*
 * Trackable component whose only set-up marks its type as a multi target.
 */
using UnityEngine;

public class MultiTargetBehaviour : DataSetTrackableBehaviour 
{
    public MultiTargetBehaviour()
    {
        mTrackableType = TrackableBehaviour.TrackableType.MULTI_TARGET;
    }
}
