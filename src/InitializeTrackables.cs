using UnityEngine;
using Vuforia;

public class InitializeTrackables : MonoBehaviour {

    public Transform CardPrefab;
    public Transform KingPrefab;
    public Transform QueenPrefab;
    public Transform KnightPrefab;
    public Transform PawnPrefab;

    public DataSet _dataSet = null;

	// Use this for initialization
	void Start () {

		// load datasets and list their contents
		_dataSet = LoadDataSet("OggCards", DataSet.StorageType.STORAGE_APPRESOURCE);
		if (_dataSet == null) return;

		Debug.Log( string.Format("Dataset = {0}", _dataSet.Path ) );

		GetTrackable(_dataSet);
	}

    // initialize the game deck and place them all in their initial states
    // in the face card format
    public void SetUpCards()
    {
        int start = 8; // this is just a random magic number (until I'm certain of all 52 cards I have)
        int end = 36;
        // This makes 28 cards, with ii from 8 to 35. For example, ii 8 gives suit 1, face value 80
        // and position (0,0,900), while ii 35 gives suit 4, face value 20 and position
        // (450,0,1800).
        for (int ii = start; ii < end; ++ii)
        {
            // Suits cycle 1 to 4 along each row of four, matching the x column.
            CardIdentification.Suit cardSuit = (CardIdentification.Suit)((ii % 4) + 1);

            // Integer division steps the face value down by 10 every four cards, from 80 to 20.
            CardIdentification.FaceValue fv = (CardIdentification.FaceValue)((10 - ii / 4) * 10);

            Vector3 cardPos = new Vector3((ii % 4) * 150, 0, 600 + (ii / 4) * 150);

            string pieceName = string.Format("{0} of {1}", fv, cardSuit);
            string cardName = string.Format( "{0} Card", pieceName);

            // create the card game object with textures
            Transform _card = CreateCard(cardName, fv, cardSuit, 1, cardPos);

            // Every card gets the pawn prefab, whatever its face value.
            Transform _piece = PawnPrefab;

            // create the "face card" in the form of the piece
            CreatePiece(pieceName, _piece, _card);
        }
    }

    public Transform CreateCard(string name, CardIdentification.FaceValue faceValue, CardIdentification.Suit suit, float scale, Vector3 position)
    {
        // CardPrefab must have children named Identification and PieceScaleFactor carrying these
        // components, or the lookups below throw.
        Transform newCard = (Transform)Instantiate(CardPrefab);
        newCard.name = name;

        CardIdentification cardID = newCard.Find("Identification").GetComponent<CardIdentification>();
        cardID.suit = suit;
        cardID.faceValue = faceValue;

        PieceScaleMultiplier scaleFactor = newCard.Find("PieceScaleFactor").GetComponent<PieceScaleMultiplier>();
		scaleFactor.Scale = scale;

        newCard.localPosition = position;

        return newCard;
    }

    public Transform CreatePiece(string name, Transform pieceType, Transform parent)
    {
        Transform newChess = (Transform)Instantiate(pieceType);
        newChess.name = name;
        // The parent and the 0.01 scale must be set first, because SetPieceScaleFactor looks under
        // the parent for PieceScaleFactor and multiplies the current local scale.
        newChess.parent = parent;
        newChess.localScale = new Vector3(.01f, .01f, .01f);
        newChess.GetComponent<NewMovement>().SetPieceScaleFactor();
        return newChess;
    }

	private DataSet LoadDataSet( string dataSetPath, DataSet.StorageType storageType )
	{
		// Get the image tracker:
		ImageTracker imageTracker = (ImageTracker)TrackerManager.Instance.GetTracker(Tracker.Type.IMAGE_TRACKER);
		
		if (imageTracker == null) 
		{
			Debug.Log("Image Tracker = null");
			return null;
		}
		
		// Get the active data set:
		DataSet dataSet = imageTracker.GetActiveDataSet();

		return dataSet;
	}

	private void GetTrackable( DataSet dataSet )
	{
		// Each target gets the default event handler and a cube child, and both are enabled.
		int numTrackables = dataSet.GetNumTrackables();
		
		for (int tcount = 0; tcount < numTrackables; tcount++)
		{
			DataSetTrackableBehaviour trackable = dataSet.GetTrackable(tcount);
			
			GameObject trackableObject = trackable.gameObject;
			
			Debug.Log( string.Format("TrackableName = {0}", trackable.name ) );
			
			// Add the Default Trackable Event Handler component
			trackableObject.AddComponent<DefaultTrackableEventHandler>();
			
			// Create the cube as a child of the ImageTarget
			GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
			
			cube.transform.parent = trackable.transform;
			
			cube.transform.localScale = new Vector3(0.7f,0.7f,0.7f);
			// This is half of the 0.7 cube height, so the cube rests on the target.
			cube.transform.localPosition = new Vector3(0,0.35f,0);
			cube.transform.localRotation = Quaternion.identity;
			cube.active = true;
			
			trackable.gameObject.active = true;
		}
	}

}
