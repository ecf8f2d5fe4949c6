/*
 * Marker trackable that holds a marker number, takes its size from x and y scale, and keeps
 * rescaling uniform.
 */
using UnityEngine;

public class MarkerBehaviour : TrackableBehaviour 
{
    [SerializeField, HideInInspector]
    private int mMarkerID;

    public MarkerBehaviour()
    {
        mTrackableType = TrackableBehaviour.TrackableType.MARKER;
        // Stays -1 until a value is assigned through MarkerID.
        mMarkerID = -1;
    }


    public int MarkerID
    {
        get
        {
            return mMarkerID;
        }
        set
        {
            mMarkerID = value;
        }
    }


    public Vector2 GetSize()
    {
        return new Vector2(transform.localScale.x, transform.localScale.y);
    }


    public override bool CorrectScale()
    {
        bool scaleChanged = false;
        for (int i = 0; i < 3; ++i)
        {
            // The first differing axis sets all three; e.g. previous (1,1,1), current (1,2,1)
            // gives (2,2,2).
            if (transform.localScale[i] != mPreviousScale[i])
            {
                // scale changed manually, we assume that
                // uniform scaling is used
                transform.localScale = new Vector3(
                           transform.localScale[i],
                           transform.localScale[i],
                           transform.localScale[i]);
                // Storing the result makes later calls return false until the scale changes again.
                mPreviousScale = transform.localScale;
                scaleChanged = true;
                break;
            }
        }
        return scaleChanged;
    }
}
