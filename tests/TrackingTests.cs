/*
 * Drives the tracking layer through scenes built with the Scene helpers and advanced with
 * Host.Frame, then checks the visible results. It covers card pieces being shown and started when
 * tracked, handlers and cubes added to data-set targets, and trackable types. It also covers the
 * camera lifecycle with frame delivery, and QCAR state flags and projection matrices. Camera and
 * tracker calls are singletons, so each test puts back any state it changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using Vuforia;
using Xunit;

public class TrackingTests : Fresh
{
    /// <summary>
    /// Reads back the version array that QCAR.SetUnityVersion stores.
    /// </summary>
    [DllImport("QCARWrapper")]
    static extern void getUnityVersionNative([Out] int[] version);

    [Fact]
    public void AFoundCardShowsAndInitsItsPieceAndALostOneHidesAndStopsIt()
    {
        GameObject card = Scene.Card(Scene.DataSet("OggCards"), "Card", CardIdentification.FaceValue.Five, CardIdentification.Suit.Hearts, 1, Vector3.zero);
        NewMovement piece = card.GetComponentsInChildren<NewMovement>()[0];
        List<string> heard = new List<string>();
        // Listeners append in arrival order, so the last assertion checks the sequence of messages
        // as well as their content.
        Messenger<GameObject>.AddListener("ObjectFound", go => heard.Add("found " + go.name));
        Messenger<GameObject>.AddListener("ObjectLost", go => heard.Add("lost " + go.name));
        // The first frame already sends a lost message, leaving the piece stopped and hidden
        // before any tracking.
        Host.Frame();
        Assert.Equal(State.Stopped, piece.MyState);
        Assert.False(piece.renderer.enabled);

        TrackableBehaviour trackable = card.GetComponent<TrackableBehaviour>();
        // The asserts follow with no frame in between, so the found handling must run inside
        // SetStatus.
        trackable.SetStatus(TrackableBehaviour.Status.TRACKED);
        Assert.True(piece.renderer.enabled);
        Assert.Equal(State.Init, piece.MyState);
        trackable.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
        Assert.False(piece.renderer.enabled);
        Assert.Equal(State.Stopped, piece.MyState);
        // Messages carry the piece object, named "Card Piece", not the card itself.
        Assert.Equal(new[] { "lost Card Piece", "found Card Piece", "lost Card Piece" }, heard);
    }

    [Fact]
    public void EachTargetOfTheActiveDataSetGetsAHandlerAndACubeShownWhenFound()
    {
        DataSet dataSet = Scene.DataSet("Targets.xml");
        // Targets join the data set before the initializer exists, so its first frame sees both.
        DataSetTrackableBehaviour[] targets = new[] { "One", "Two" }.Select(name => new GameObject(name).AddComponent<DataSetTrackableBehaviour>()).ToArray();
        foreach (DataSetTrackableBehaviour target in targets)
            dataSet.Add(target);
        InitializeTrackables trackables = new GameObject("Trackables").AddComponent<InitializeTrackables>();
        Host.Frame();
        Assert.Same(dataSet, trackables._dataSet);
        foreach (DataSetTrackableBehaviour target in targets)
        {
            Assert.NotNull(target.GetComponent<DefaultTrackableEventHandler>());
            Transform cube = target.transform.Find("Cube");
            // The scale is checked through Vector3.ToString, which prints one decimal, so only
            // that rounded form must read 0.7.
            Assert.Equal("(0.7, 0.7, 0.7)", cube.localScale.ToString());
            // Half of 0.7, so the cube's bottom face rests at the target's origin.
            Assert.Equal(0.35f, cube.localPosition.y);
        }
        Host.Frame();
        targets[0].SetStatus(TrackableBehaviour.Status.NOT_FOUND);
        targets[1].SetStatus(TrackableBehaviour.Status.NOT_FOUND);
        // Only the first target is found again, and DETECTED counts as found just as TRACKED does.
        targets[0].SetStatus(TrackableBehaviour.Status.DETECTED);
        Assert.True(targets[0].transform.Find("Cube").GetComponent<Renderer>().enabled);
        Assert.False(targets[1].transform.Find("Cube").GetComponent<Renderer>().enabled);

        // With no image tracker, Start says so and ends without an error.
        TrackerManager.Instance.imageTracker = null;
        new GameObject("No tracker").AddComponent<InitializeTrackables>();
        string log = Logged(Host.Frame);
        // The tracker is put back before the assert, so a failure cannot leave it null for later
        // tests.
        TrackerManager.Instance.imageTracker = new ImageTracker();
        Assert.Equal("Image Tracker = null" + Environment.NewLine, log);
    }

    [Fact]
    public void MarkersAndMultiTargetsAreTyped()
    {
        Assert.Equal(TrackableBehaviour.TrackableType.MARKER, new GameObject().AddComponent<MarkerBehaviour>().Type);
        Assert.Equal(TrackableBehaviour.TrackableType.MULTI_TARGET, new GameObject().AddComponent<MultiTargetBehaviour>().Type);
    }

    [Fact]
    public void TheCameraRunsInOrderWithItsModesTorchFocusAndFrames()
    {
        CameraDevice camera = CameraDevice.Instance;
        // Start fails before Init, and a second Init is refused.
        Assert.False(camera.Start());
        Assert.True(camera.Init());
        Assert.False(camera.Init());
        CameraDevice.VideoModeData speed = camera.GetVideoMode(CameraDevice.CameraDeviceMode.MODE_OPTIMIZE_SPEED);
        CameraDevice.VideoModeData quality = camera.GetVideoMode(CameraDevice.CameraDeviceMode.MODE_OPTIMIZE_QUALITY);
        Assert.Equal(new[] { 640, 320, 1280 }, new[] { camera.GetVideoMode(CameraDevice.CameraDeviceMode.MODE_DEFAULT).width, speed.width, quality.width });
        Assert.Equal(60, speed.frameRate);
        Assert.True(camera.SelectVideoMode(CameraDevice.CameraDeviceMode.MODE_OPTIMIZE_QUALITY));
        // The torch can be set only once the camera has started.
        Assert.False(camera.SetFlashTorchMode(true));
        Assert.True(camera.Start());
        // The video mode cannot change while the camera runs.
        Assert.False(camera.SelectVideoMode(CameraDevice.CameraDeviceMode.MODE_DEFAULT));
        Assert.True(camera.SetFlashTorchMode(true));
        Assert.True(camera.SetFlashTorchMode(false));
        Assert.True(camera.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO));
        Assert.False(camera.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_MACRO));

        Assert.False(camera.SetFrameFormat(Image.PIXEL_FORMAT.UNKNOWN_FORMAT, true));
        Assert.True(camera.SetFrameFormat(Image.PIXEL_FORMAT.GRAYSCALE, true));
        Assert.Null(camera.GetCameraImage(Image.PIXEL_FORMAT.GRAYSCALE));
        // RGB888 was never requested, so the frame is refused even though 2 by 1 by 3 bytes
        // matches its 6 bytes.
        Assert.False(Image.DeliverFrame(Image.PIXEL_FORMAT.RGB888, 2, 1, new byte[6]));
        // Grayscale uses one byte per pixel, so 3 by 2 needs exactly these 6 bytes.
        Assert.True(Image.DeliverFrame(Image.PIXEL_FORMAT.GRAYSCALE, 3, 2, new byte[] { 1, 2, 3, 4, 5, 6 }));
        Image image = camera.GetCameraImage(Image.PIXEL_FORMAT.GRAYSCALE);
        Assert.Equal(new[] { 3, 2 }, new[] { image.Width, image.Height });
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, image.Pixels);
        // Turning the format off drops the stored image.
        Assert.True(camera.SetFrameFormat(Image.PIXEL_FORMAT.GRAYSCALE, false));
        Assert.Null(camera.GetCameraImage(Image.PIXEL_FORMAT.GRAYSCALE));

        // Deinit is refused while running, so Stop must come first.
        Assert.False(camera.Deinit());
        Assert.True(camera.Stop());
        Assert.True(camera.Deinit());
    }

    [Fact]
    public void TheTrackerReportsItsStateAndProjectsForTheSelectedMode()
    {
        QCAR.SetUnityVersion();
        int[] version = new int[3];
        getUnityVersionNative(version);
        Assert.Equal(new[] { 3, 5, 7 }, version);
        Assert.Equal(QCAR.InitError.INIT_SUCCESS, QCAR.CheckInitializationError());

        CameraDevice camera = CameraDevice.Instance;
        camera.Init();
        // Reading the flag clears it, which discards any earlier dirtiness so the next read
        // reflects only the mode change.
        QCAR.IsRendererDirty();
        Assert.True(camera.SelectVideoMode(CameraDevice.CameraDeviceMode.MODE_DEFAULT));
        Assert.True(QCAR.IsRendererDirty());
        Assert.False(QCAR.IsRendererDirty());
        Assert.True(QCAR.SetHint(QCAR.QCARHint.HINT_MAX_SIMULTANEOUS_IMAGE_TARGETS, 2));
        Assert.False(QCAR.SetHint(QCAR.QCARHint.HINT_MAX_SIMULTANEOUS_IMAGE_TARGETS, 0));
        Assert.False(QCAR.RequiresAlpha());
        // Requesting RGBA8888 frames makes RequiresAlpha true until the request is withdrawn.
        camera.SetFrameFormat(Image.PIXEL_FORMAT.RGBA8888, true);
        Assert.True(QCAR.RequiresAlpha());
        camera.SetFrameFormat(Image.PIXEL_FORMAT.RGBA8888, false);
        camera.Deinit();

        // 45 degrees high, 640 by 480, near 1 and far 3.
        Matrix4x4 landscape = QCAR.GetProjectionGL(1, 3, ScreenOrientation.LandscapeLeft);
        // Indices run column by column. Focal 1/tan(22.5°) = 2.41421, divided by aspect 640/480
        // gives 1.81066. (3+1)/(1−3) = −2 and 2·3·1/(1−3) = −3.
        Assert.Equal(new[] { 1.81066f, 0, 0, 0, 0, 2.41421f, 0, 0, 0, 0, -2, -1, 0, 0, -3, 0 }, Enumerable.Range(0, 16).Select(i => landscape[i]), new Close());
        Matrix4x4 portrait = QCAR.GetProjectionGL(1, 3, ScreenOrientation.Portrait);
        // Portrait rotates the scales: elements 1 and 4 take the x and y factors, the y one
        // negated.
        Assert.Equal(new[] { 0, 1.81066f, -2.41421f, 0 }, new[] { portrait[0], portrait[1], portrait[4], portrait[5] }, new Close());
    }

    /// <summary>
    /// Floats count as equal within 1e-4. The constant hash puts every value in one bucket, so
    /// matching falls to Equals.
    /// </summary>
    class Close : IEqualityComparer<float>
    {
        public bool Equals(float a, float b) { return System.Math.Abs(a - b) < 1e-4; }
        public int GetHashCode(float f) { return 0; }
    }
}
