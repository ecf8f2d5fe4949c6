// What a scene of the game would hold, made in code as blank placeholders: cards with their
// pieces, the card and pawn prefabs, and the objects that show the help and the messages.
using UnityEngine;
using Vuforia;

public static class Scene
{
    // A card's Identification and PieceScaleFactor children.
    static void CardParts(GameObject card, CardIdentification.FaceValue faceValue, CardIdentification.Suit suit, float scale)
    {
        CardIdentification id = Child(card, "Identification").AddComponent<CardIdentification>();
        id.faceValue = faceValue;
        id.suit = suit;
        Child(card, "PieceScaleFactor").AddComponent<PieceScaleMultiplier>().Scale = scale;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = Vector3.zero;
        return child;
    }

    // A piece: tagged "piece", with blank clips, a body that renders, a trigger collider and the
    // movement script (which brings the others it requires). Without a parent it is a prefab.
    public static GameObject Piece(string name, GameObject card)
    {
        GameObject piece = card == null ? Host.Prefab(name) : Child(card, name);
        piece.tag = "piece";
        Animation animation = piece.AddComponent<Animation>();
        animation.AddClip("idle", 1);
        animation.AddClip("walk", 1);
        animation.AddClip("strike", 0.5f);
        animation.AddClip("death", 1);
        piece.AddComponent<Renderer>();
        Collider body = piece.AddComponent<Collider>();
        body.isTrigger = true;
        body.radius = 2;
        piece.AddComponent<NewMovement>();
        return piece;
    }

    // A card target the camera can find, of the given data set, with a piece on it.
    public static GameObject Card(DataSet dataSet, string name, CardIdentification.FaceValue faceValue, CardIdentification.Suit suit, float scale, Vector3 position)
    {
        GameObject card = new GameObject(name);
        card.transform.position = position;
        CardParts(card, faceValue, suit, scale);
        dataSet.Add(card.AddComponent<DataSetTrackableBehaviour>());
        card.AddComponent<PieceTrackableEvents>();
        Piece(name + " Piece", card);
        return card;
    }

    public static Transform CardPrefab()
    {
        GameObject card = Host.Prefab("Card");
        CardParts(card, CardIdentification.FaceValue.Two, CardIdentification.Suit.Diamonds, 1);
        return card.transform;
    }

    // The active data set of the image tracker.
    public static DataSet DataSet(string path)
    {
        DataSet dataSet = new DataSet(path);
        ((ImageTracker)TrackerManager.Instance.GetTracker(Tracker.Type.IMAGE_TRACKER)).ActivateDataSet(dataSet);
        return dataSet;
    }

    public static InitializeTrackables Trackables()
    {
        InitializeTrackables init = new GameObject("Trackables").AddComponent<InitializeTrackables>();
        init.CardPrefab = CardPrefab();
        init.PawnPrefab = Piece("Pawn", null).transform;
        return init;
    }

    public static GuiHelpText Help()
    {
        GuiHelpText help = new GameObject("Help").AddComponent<GuiHelpText>();
        help.Skin = new GUISkin();
        return help;
    }

    public static MessageDisplayer Messages()
    {
        return new GameObject("Messages").AddComponent<MessageDisplayer>();
    }
}
