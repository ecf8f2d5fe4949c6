using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Vuforia;
using Xunit;

public class GameTests : Fresh
{
    // Runs frames until the condition holds, and fails after 1000.
    static void RunUntil(System.Func<bool> condition)
    {
        for (int frame = 0; !condition(); frame++)
        {
            Assert.True(frame < 1000);
            Host.Frame();
        }
    }

    static string[] Texts() { return Host.drawn.Select(d => d.text).ToArray(); }

    [Fact]
    public void HelpPagesStepWithNextAndPrevAndDoneHidesThem()
    {
        GuiHelpText help = Scene.Help();
        // Nothing is drawn until a frame has run.
        Host.Frame();
        Assert.Equal(new[] { "Welcome to wAR, our proof of concept AR game!  It's the classic card game of war with a twist.", "Next" }, Texts());
        // A click at (600, 400) hits the right-hand button and one at (150, 400) hits Prev. Each
        // click shows on the next frame.
        Host.Click(600, 400);
        Host.Frame();
        Assert.Equal(new[] { "Please use a deck of official Hoyle(R) Poker-Size playing cards.", "Prev", "Next" }, Texts());
        Host.Click(150, 400);
        Host.Frame();
        // Prev from the second page goes back to page zero.
        Assert.Equal(0, help.ShowText);
        // From page zero, three Nexts reach the page whose right-hand button reads Done.
        for (int page = 0; page < 3; page++)
        {
            Host.Click(600, 400);
            Host.Frame();
        }
        Assert.Equal("Done", Texts().Last());
        Host.Click(600, 400);
        Host.Frame();
        Assert.Empty(Texts());
    }

    [Fact]
    public void MessagesEnterOneASecondRiseFadeAndPushMeQueuesOne()
    {
        Scene.Messages();
        // After 70 frames, Hello sits at y 400 and is nearly opaque. After 70 more it has risen
        // about 25, and World has taken the entry line at 400.
        Host.Frames(70);
        Host.Drawn hello = Host.drawn.Single(d => d.text == "Hello");
        Assert.Equal(new Rect(10, 400, 1000, 1000), hello.rect);
        Assert.True(hello.color.a > 0.9f);
        Host.Frames(70);
        Assert.InRange(Host.drawn.Single(d => d.text == "Hello").rect.y, 374, 376);
        Assert.Equal(400, Host.drawn.Single(d => d.text == "World").rect.y);
        // Drawn where the decimal separator is a comma, the channels still read with a point.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The invariant culture is read-only, so a clone is changed. The old culture is put back
        // once the line has been drawn.
        CultureInfo.CurrentCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator = ",";
        CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator = ".";
        RunUntil(() => Texts().Contains("WhyDoIDoIt"));
        CultureInfo.CurrentCulture = culture;
        Host.Drawn[] line = Host.drawn.SkipWhile(d => d.text != "WhyDoIDoIt").Take(3).ToArray();
        Assert.Equal(new[] { "WhyDoIDoIt", " Can you tell me?", " Thought not..." }, line.Select(d => d.text));
        // The segments of one line sit side by side, each starting after the text before it.
        Assert.Equal(new[] { 10f, 92f, 230f }, line.Select(d => d.rect.x));
        // These channels come out as 1, 0.4 and 0.5 only if they are parsed independently of the
        // comma culture set above.
        Assert.Equal(new[] { 1, 0.4f, 0.5f }, new[] { line[0].color.r, line[0].color.g, line[0].color.b });
        // This click at (100, 50) presses Push Me, which queues Another message.
        Host.Click(100, 50);
        RunUntil(() => Texts().Contains("Another message"));
        // Risen above y 300, Hello fades out.
        RunUntil(() => !Texts().Contains("Hello"));
        // Once every message has faded, only the button is left.
        RunUntil(() => Texts().SequenceEqual(new[] { "Push Me" }));
    }

    /// <summary>
    /// The piece is the first NewMovement found under the card.
    /// </summary>
    static NewMovement PieceOn(GameObject card) { return card.GetComponentsInChildren<NewMovement>()[0]; }

    [Fact]
    public void TheHigherCardKillsTheLowerWalksHomeAndIsReset()
    {
        DataSet dataSet = Scene.DataSet("OggCards");
        // The face values are equal, so the suit decides, and here Clubs wins over Diamonds.
        GameObject high = Scene.Card(dataSet, "Nine", CardIdentification.FaceValue.Nine, CardIdentification.Suit.Clubs, 1, new Vector3(-5, 0, 0));
        GameObject low = Scene.Card(dataSet, "Nine too", CardIdentification.FaceValue.Nine, CardIdentification.Suit.Diamonds, 1, new Vector3(5, 0, 0));
        NewMovement winner = PieceOn(high), loser = PieceOn(low);
        List<GameObject> reset = new List<GameObject>();
        Messenger<GameObject>.AddListener("ResetState", reset.Add);
        Host.Frame();
        Assert.Equal(CardIdentification.Suit.Clubs, winner.GetComponent<CardIdentification>().suit);
        high.GetComponent<TrackableBehaviour>().SetStatus(TrackableBehaviour.Status.DETECTED);
        low.GetComponent<TrackableBehaviour>().SetStatus(TrackableBehaviour.Status.DETECTED);

        // The loser stops and plays death about 4 units from the winner, which is the reach at
        // scale factor 1 (8 at factor 2).
        RunUntil(() => loser.MyState == State.Stopped);
        Assert.True(loser.animation.IsPlaying("death"));
        Assert.Equal(4, Vector3.Distance(winner.transform.position, loser.transform.position), 1);
        RunUntil(() => winner.animation.IsPlaying("strike"));
        // Only the winner is reset, and only after its strike. By then it stands within 0.1 of its
        // card and is back in Init, while the loser stays Stopped.
        RunUntil(() => reset.Count > 0);
        Assert.Equal(new[] { winner.gameObject }, reset);
        Assert.InRange(Vector3.Distance(winner.transform.position, high.transform.position), 0, 0.1);
        Assert.Equal(State.Init, winner.MyState);
        Assert.Equal(State.Stopped, loser.MyState);
    }

    [Fact]
    public void WithEqualCardsNeitherAttacks()
    {
        DataSet dataSet = Scene.DataSet("OggCards");
        // With the same face and suit, neither outranks the other. Both walk and target each
        // other, but neither attacks.
        GameObject one = Scene.Card(dataSet, "One", CardIdentification.FaceValue.Ace, CardIdentification.Suit.Hearts, 1, new Vector3(-5, 0, 0));
        GameObject other = Scene.Card(dataSet, "Other", CardIdentification.FaceValue.Ace, CardIdentification.Suit.Hearts, 1, new Vector3(5, 0, 0));
        Host.Frame();
        one.GetComponent<TrackableBehaviour>().SetStatus(TrackableBehaviour.Status.DETECTED);
        other.GetComponent<TrackableBehaviour>().SetStatus(TrackableBehaviour.Status.DETECTED);
        HashSet<State> seen = new HashSet<State>();
        for (int frame = 0; frame < 400; frame++)
        {
            Host.Frame();
            seen.Add(PieceOn(one).MyState);
            seen.Add(PieceOn(other).MyState);
        }
        Assert.Contains(State.Walk, seen);
        Assert.DoesNotContain(State.Attack, seen);
        Assert.Equal(PieceOn(other).gameObject, PieceOn(one).targetObject);
    }

    [Fact]
    public void ACardsScaleFactorScalesItsPieceSpeedAndReach()
    {
        NewMovement piece = PieceOn(Scene.Card(Scene.DataSet("OggCards"), "Big", CardIdentification.FaceValue.Two, CardIdentification.Suit.Spades, 2, Vector3.zero));
        // At scale factor 2 the piece gets local scale 2, speed 1.9 and reach 8.
        Assert.Equal(2, piece.transform.localScale.x);
        Assert.Equal(1.9f, piece.moveSpeed);
        Assert.Equal(8, piece.attackDistance);
    }

    [Fact]
    public void SetUpCardsLaysOutTwentyEightCardsWithPawns()
    {
        InitializeTrackables trackables = Scene.Trackables();
        trackables.SetUpCards();
        // The cards carry the Untagged tag, so they are picked out by the " Card" suffix. The
        // index checks below rely on the order the find returns.
        GameObject[] cards = GameObject.FindGameObjectsWithTag("Untagged").Where(c => c.name.EndsWith(" Card")).ToArray();
        Assert.Equal(28, cards.Length);
        Assert.Equal("Eight of Diamonds Card", cards[0].name);
        Assert.Equal("(0.0, 0.0, 900.0)", cards[0].transform.position.ToString());
        Assert.Equal("Two of Spades Card", cards[27].name);
        Assert.Equal("(450.0, 0.0, 1800.0)", cards[27].transform.position.ToString());
        CardIdentification id = cards[5].transform.Find("Identification").GetComponent<CardIdentification>();
        Assert.Equal(CardIdentification.FaceValue.Seven, id.faceValue);
        Assert.Equal(CardIdentification.Suit.Clubs, id.suit);
        Transform pawn = cards[5].transform.Find("Seven of Clubs");
        // The pawn is a child named after the card, scaled to 0.01 and tagged "piece".
        Assert.Equal(0.01f, pawn.localScale.x);
        Assert.Equal("piece", pawn.tag);
        // Awake ran whole on the copy, so the pawn listens for its own ObjectFound.
        NewMovement movement = pawn.GetComponent<NewMovement>();
        // It is set to Stopped first, so reaching Init proves that this pawn heard the broadcast.
        movement.MyState = State.Stopped;
        Messenger<GameObject>.Broadcast("ObjectFound", pawn.gameObject);
        Assert.Equal(State.Init, movement.MyState);
    }

    /// <summary>
    /// Tagged "piece", as the laid-out pawns are.
    /// </summary>
    static GameObject Standing(string name, Vector3 at, Transform parent)
    {
        GameObject piece = new GameObject(name);
        piece.tag = "piece";
        piece.transform.parent = parent;
        piece.transform.position = at;
        return piece;
    }

    [Fact]
    public void TurnToFaceWalksToItsTargetAndRetargetsOnObjectFound()
    {
        GameObject home = new GameObject("Home");
        home.transform.position = new Vector3(0, 0, 1);
        GameObject target = Standing("Target", new Vector3(0, 0, 5), null);
        TurnToFace turner = Standing("Turner", new Vector3(3, 0, 3), home.transform).AddComponent<TurnToFace>();
        turner.walkSpeed = 1;
        // The first frame puts the turner on its parent, at (0, 0, 1).
        Host.Frame();
        Assert.Equal("(0.0, 0.0, 1.0)", turner.transform.position.ToString());
        // At walk speed 1 it stops about 0.3 short of the target rather than on it.
        Host.Frames(300);
        float distance = Vector3.Distance(turner.transform.position, target.transform.position);
        Assert.InRange(distance, 0.3, 0.33);

        GameObject other = Standing("Other", new Vector3(-3, 0, 5), null);
        // Third stands as far off as Other but is never announced, so the turner heads for the
        // announced piece.
        Standing("Third", new Vector3(3, 0, 5), null);
        Messenger<GameObject>.Broadcast("ObjectFound", other);
        Host.Frames(500);
        Assert.InRange(Vector3.Distance(turner.transform.position, other.transform.position), 0.3, 0.33);
    }

    [Fact]
    public void StartWalkingStartsEachAnimationOnce()
    {
        GameObject walker = new GameObject("Walker");
        Animation animation = walker.AddComponent<Animation>();
        foreach (string clip in new[] { "Walk", "Idle", "Death", "Run", "Attack" })
            animation.AddClip(clip, 1);
        StartWalking walking = walker.AddComponent<StartWalking>();
        // Idle before any walking plays nothing.
        walking.StartIdleAnimation();
        Assert.False(animation.isPlaying);
        walking.StartWalkingAnimation();
        Host.Frames(5);
        // A second call while Walk is playing does not restart it, so after five frames its time
        // reads 0.1.
        walking.StartWalkingAnimation();
        Assert.True(animation.IsPlaying("Walk"));
        Assert.Equal(0.1f, animation["Walk"].time, 3);
        walking.StartRunningAnimation();
        Assert.True(animation.IsPlaying("Run"));
        walking.StartAttackPoseAnimation();
        Assert.True(animation.IsPlaying("Attack"));
        walking.StartDyingAnimation();
        Assert.True(animation.IsPlaying("Death"));
        walking.StartIdleAnimation();
        Assert.True(animation.IsPlaying("Idle"));
        walking.StopAllAnimation();
        Assert.False(animation.isPlaying);
        // A 3-4-5 triangle gives a distance of 5 from the walker at the origin.
        Assert.Equal(5, walking.GetDistanceToTarget(Standing("Target", new Vector3(3, 4, 0), null)));
    }

    [Fact]
    public void CycleAnimationsPlaysEachClipInTurnAndStartsOver()
    {
        GameObject dancer = new GameObject("Dancer");
        Animation animation = dancer.AddComponent<Animation>();
        animation.AddClip("a", 0.1f);
        animation.AddClip("b", 0.1f);
        // Each clip lasts 0.1, so over 13 frames the clips play as a, then b, then a again.
        dancer.AddComponent<CycleAnimations>();
        List<string> played = new List<string>();
        for (int frame = 0; frame < 13; frame++)
        {
            Host.Frame();
            string clip = animation.IsPlaying("a") ? "a" : "b";
            if (played.LastOrDefault() != clip)
                played.Add(clip);
        }
        Assert.Equal(new[] { "a", "b", "a" }, played);
    }

    [Fact]
    public void MaskOutGivesTheRendererTheMaskMaterial()
    {
        GameObject masked = GameObject.CreatePrimitive(PrimitiveType.Cube);
        MaskOutBehaviour mask = masked.AddComponent<MaskOutBehaviour>();
        mask.maskMaterial = new Material();
        Host.Frame();
        Assert.Same(mask.maskMaterial, masked.GetComponent<Renderer>().sharedMaterial);
    }

    [Fact]
    public void MarkerSizeAndCorrectScaleMakeAChangedAxisUniformOnce()
    {
        MarkerBehaviour marker = new GameObject("Marker").AddComponent<MarkerBehaviour>();
        // The ID is -1 until one is set.
        Assert.Equal(-1, marker.MarkerID);
        marker.MarkerID = 7;
        Assert.Equal(7, marker.MarkerID);
        // An already uniform scale needs no correction, so the call returns false.
        Assert.False(marker.CorrectScale());
        marker.transform.localScale = new Vector3(1, 3, 1);
        // The changed y of 3 is copied to the other axes, giving (3, 3, 3). A second call then has
        // nothing to do.
        Assert.True(marker.CorrectScale());
        Assert.Equal("(3.0, 3.0, 3.0)", marker.transform.localScale.ToString());
        Assert.False(marker.CorrectScale());
        Assert.Equal(3, marker.GetSize().y);
    }
}
