// The start: plays the host's part. It starts the camera and tracker, builds the scene, runs
// frames, feeds clicks and what the camera sees, and prints what the game's scripts do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// The console writer as it was before Main redirects Console.Out; Print writes here directly,
    /// so the program's own report is never filtered or given the "log:" prefix.
    /// </summary>
    static TextWriter output;

    // The game logs every frame; each distinct line is shown once.
    class LogOnce : TextWriter
    {
        /// <summary>
        /// It only grows, so a text is shown the first time it appears in the whole run and never
        /// again, even if it recurs much later.
        /// </summary>
        HashSet<string> seen = new HashSet<string>();
        public override Encoding Encoding { get { return output.Encoding; } }
        public override void WriteLine(string value)
        {
            if (seen.Add(value))
                output.WriteLine("  log: " + value);
        }
    }

    static void Print(string text) { output.WriteLine(text); }

    /// <summary>
    /// Host.drawn is cleared at the start of each repaint pass, so this lists only what the latest
    /// Host.Frame drew.
    /// </summary>
    static void Screen(string moment)
    {
        Print("screen " + moment + ":");
        foreach (Host.Drawn d in Host.drawn)
            Print("  " + d);
    }

    static void Pieces()
    {
        // FirstOrDefault over the four clip names gives the one the piece's animation is playing,
        // or null, which prints as empty, when none plays.
        foreach (NewMovement piece in GameObject.FindGameObjectsWithTag("piece").Select(p => p.GetComponent<NewMovement>()))
            Print(string.Format("  {0}: {1} at {2}, {3} of {4}, {5}, playing {6}", piece.name, piece.MyState, piece.transform.position,
                piece.GetComponent<CardIdentification>().faceValue, piece.GetComponent<CardIdentification>().suit,
                piece.renderer.enabled ? "shown" : "hidden", new[] { "idle", "walk", "strike", "death" }.FirstOrDefault(piece.animation.IsPlaying)));
    }

    static void Cubes()
    {
        foreach (GameObject cube in GameObject.FindGameObjectsWithTag("Untagged").Where(c => c.name == "Cube"))
            Print(string.Format("  cube on {0} at {1}: {2}", cube.transform.parent.name, cube.transform.position, cube.GetComponent<Renderer>().enabled ? "shown" : "hidden"));
    }

    public static void Main()
    {
        // Captured before SetOut: taken afterwards, output would be the LogOnce writer itself, and
        // every Print would loop back into the filter.
        output = Console.Out;
        Console.SetOut(new LogOnce());

        Print("== camera and tracker");
        QCAR.SetUnityVersion();
        Print("init error: " + QCAR.CheckInitializationError());
        CameraDevice camera = CameraDevice.Instance;
        Print("camera init: " + camera.Init());
        Print("select default mode: " + camera.SelectVideoMode(CameraDevice.CameraDeviceMode.MODE_DEFAULT));
        Print("camera start: " + camera.Start());
        Print("frame format RGB565: " + camera.SetFrameFormat(Image.PIXEL_FORMAT.RGB565, true));
        CameraDevice.VideoModeData mode = camera.GetVideoMode(CameraDevice.CameraDeviceMode.MODE_DEFAULT);
        Print(string.Format("video mode: {0} x {1} at {2} fps", mode.width, mode.height, mode.frameRate));
        Print("projection, landscape left, near 2, far 2000:\n" + QCAR.GetProjectionGL(2, 2000, ScreenOrientation.LandscapeLeft));

        Print("== scene");
        foreach (string name in new[] { "ObjectFound", "ObjectLost", "ResetState" })
            Messenger<GameObject>.AddListener(name, piece => Print(string.Format("{0}: {1} at {2} after {3:F2} s", name, piece.name, piece.transform.position, Time.time)));
        GuiHelpText help = Scene.Help();
        Scene.Messages();
        Vuforia.DataSet dataSet = Scene.DataSet("OggCards.xml");
        GameObject high = Scene.Card(dataSet, "King of Spades", CardIdentification.FaceValue.King, CardIdentification.Suit.Spades, 1, new Vector3(-5, 0, 0));
        GameObject low = Scene.Card(dataSet, "Three of Clubs", CardIdentification.FaceValue.Three, CardIdentification.Suit.Clubs, 1, new Vector3(5, 0, 0));
        InitializeTrackables trackables = Scene.Trackables();
        // Start methods run only inside Host.Frame, so handlers that register with their trackable
        // in Start, as DefaultTrackableEventHandler does, hear the NOT_FOUND statuses set next.
        Host.Frame();
        high.GetComponent<TrackableBehaviour>().SetStatus(TrackableBehaviour.Status.NOT_FOUND);
        low.GetComponent<TrackableBehaviour>().SetStatus(TrackableBehaviour.Status.NOT_FOUND);
        Cubes();
        Screen("at start");

        Print("== help");
        // Each pass queues one click, which the next Host.Frame delivers in its MouseUp pass and
        // then clears; the loop ends once help.ShowText passes 3.
        while (help.ShowText <= 3)
        {
            Host.Click(600, 400);
            Host.Frame();
            Screen("after a click on the right button");
        }
        Host.Click(100, 50);
        // At a fixed 0.02 s a frame, 150 frames advance Time.time by 3 s.
        Host.Frames(150);
        Screen("after Push Me and 3 s");

        Print("== the camera sees a frame");
        // RGB565 takes 2 bytes a pixel, so a 4 x 2 frame needs 4 * 2 * 2 = 16 bytes.
        Print("delivered: " + Image.DeliverFrame(Image.PIXEL_FORMAT.RGB565, 4, 2, new byte[16]));
        Image image = camera.GetCameraImage(Image.PIXEL_FORMAT.RGB565);
        Print(string.Format("camera image: {0} x {1}, {2} bytes", image.Width, image.Height, image.Pixels.Length));

        Print("== the camera finds both cards");
        high.GetComponent<TrackableBehaviour>().SetStatus(TrackableBehaviour.Status.DETECTED);
        low.GetComponent<TrackableBehaviour>().SetStatus(TrackableBehaviour.Status.TRACKED);
        // Capped at 1000 frames, which is 20 s of game time; the loop stops early once the piece
        // on the lower card reaches Stopped.
        for (int frame = 0; frame < 1000 && low.GetComponentsInChildren<NewMovement>()[0].MyState != State.Stopped; frame++)
            Host.Frame();
        Print("the lower piece is down:");
        Pieces();
        // Same cap, this time waiting for the higher card's piece to reach Walk.
        for (int frame = 0; frame < 1000 && high.GetComponentsInChildren<NewMovement>()[0].MyState != State.Walk; frame++)
            Host.Frame();
        Print("the winner is home:");
        Pieces();
        Cubes();
        Screen("during the battle");

        Print("== the camera loses the higher card");
        high.GetComponent<TrackableBehaviour>().SetStatus(TrackableBehaviour.Status.NOT_FOUND);
        Host.Frames(5);
        Pieces();
        Cubes();

        Print("== deck");
        trackables.SetUpCards();
        foreach (GameObject card in GameObject.FindGameObjectsWithTag("Untagged").Where(c => c.name.EndsWith(" Card")))
        {
            // Substring drops the five characters of " Card", so a card named "Ace Card" is
            // searched for a child named "Ace".
            Transform piece = card.transform.Find(card.name.Substring(0, card.name.Length - 5));
            Print(string.Format("  {0} at {1}, piece {2} at scale {3}", card.name, card.transform.position, piece.name, piece.localScale.x));
        }

        Print("== camera off");
        Print("torch on: " + camera.SetFlashTorchMode(true));
        // Concatenation evaluates left to right, so Stop runs before Deinit.
        Print("camera stop: " + camera.Stop() + ", deinit: " + camera.Deinit());
    }
}
