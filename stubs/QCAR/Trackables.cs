// Stand-in for the QCAR tracking SDK's managed side: trackables and their event handlers, the
// tracker, its data sets and the camera image. The host plays the camera: it builds the data set
// and sets a trackable's status when the camera finds or loses its target.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public interface ITrackableEventHandler
{
    void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
}

public class TrackableBehaviour : MonoBehaviour
{
    public enum TrackableType { UNKNOWN_TYPE, MULTI_TARGET, MARKER }
    public enum Status { UNKNOWN, NOT_FOUND, DETECTED, TRACKED }

    protected TrackableType mTrackableType = TrackableType.UNKNOWN_TYPE;
    protected Vector3 mPreviousScale;
    Status mStatus = Status.UNKNOWN;
    List<ITrackableEventHandler> mHandlers = new List<ITrackableEventHandler>();

    public TrackableType Type { get { return mTrackableType; } }

    protected void Awake()
    {
        mPreviousScale = transform.localScale;
    }

    // Takes a manual change of scale into account; returns whether the scale was changed.
    public virtual bool CorrectScale()
    {
        return false;
    }

    public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
    {
        mHandlers.Add(handler);
    }

    // Host side: the camera finds or loses the target.
    public void SetStatus(Status newStatus)
    {
        Status previous = mStatus;
        mStatus = newStatus;
        foreach (ITrackableEventHandler handler in mHandlers.ToArray())
            handler.OnTrackableStateChanged(previous, newStatus);
    }
}

public class DataSetTrackableBehaviour : TrackableBehaviour { }

/// <summary>
/// A camera image in one pixel format; valid once the camera has delivered a frame in it.
/// </summary>
public class Image
{
    // The formats the native camera knows; UNKNOWN_FORMAT is none of them.
    public enum PIXEL_FORMAT { UNKNOWN_FORMAT, RGB565, RGB888, GRAYSCALE, RGBA8888 }

    public PIXEL_FORMAT PixelFormat { get; set; }
    public int Width { get; private set; }
    public int Height { get; private set; }
    public byte[] Pixels { get; private set; }

    [DllImport("QCARWrapper")]
    static extern int qcarGetFrame(int format, out int width, out int height, byte[] pixels, int capacity);
    [DllImport("QCARWrapper")]
    static extern int qcarDeliverFrame(int format, int width, int height, byte[] pixels, int size);

    // Reads the latest frame of this format from the camera.
    public bool IsValid()
    {
        int width, height;
        int size = qcarGetFrame((int)PixelFormat, out width, out height, null, 0);
        if (size == 0)
            return false;
        byte[] pixels = new byte[size];
        qcarGetFrame((int)PixelFormat, out width, out height, pixels, size);
        Width = width;
        Height = height;
        Pixels = pixels;
        return true;
    }

    // Host side: the camera takes a frame; refused unless it runs and the format is registered.
    public static bool DeliverFrame(PIXEL_FORMAT format, int width, int height, byte[] pixels)
    {
        return qcarDeliverFrame((int)format, width, height, pixels, pixels.Length) != 0;
    }
}

namespace Vuforia
{
    public class DataSet
    {
        public enum StorageType { STORAGE_APPRESOURCE }

        List<DataSetTrackableBehaviour> mTrackables = new List<DataSetTrackableBehaviour>();

        public string Path { get; private set; }

        public DataSet(string path) { Path = path; }

        // Host side: a target of this data set.
        public void Add(DataSetTrackableBehaviour trackable) { mTrackables.Add(trackable); }

        public int GetNumTrackables() { return mTrackables.Count; }
        public DataSetTrackableBehaviour GetTrackable(int index) { return mTrackables[index]; }
    }

    public abstract class Tracker
    {
        public enum Type { IMAGE_TRACKER }
    }

    public class ImageTracker : Tracker
    {
        DataSet mActiveDataSet;

        // Host side: the data set the tracker looks for.
        public void ActivateDataSet(DataSet dataSet)
        {
            mActiveDataSet = dataSet;
        }

        public DataSet GetActiveDataSet() { return mActiveDataSet; }
    }

    public class TrackerManager
    {
        public static readonly TrackerManager Instance = new TrackerManager();
        // Host side: the image tracker, or null while the host has none.
        public ImageTracker imageTracker = new ImageTracker();

        // The image tracker is the only kind in this stand-in.
        public Tracker GetTracker(Tracker.Type type)
        {
            return imageTracker;
        }
    }

    /// <summary>
    /// Shows the renderers below its trackable while the target is found, and hides them when lost.
    /// </summary>
    public class DefaultTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
    {
        void Start()
        {
            TrackableBehaviour trackable = GetComponent<TrackableBehaviour>();
            if (trackable)
                trackable.RegisterTrackableEventHandler(this);
        }

        public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
        {
            bool found = newStatus == TrackableBehaviour.Status.DETECTED || newStatus == TrackableBehaviour.Status.TRACKED;
            foreach (Renderer r in GetComponentsInChildren<Renderer>())
                r.enabled = found;
        }
    }
}
