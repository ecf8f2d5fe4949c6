using UnityEngine;

/// <summary>
/// The suit and face value of a card, or of the piece standing on it.
/// </summary>
public class CardIdentification : MonoBehaviour {

	// The suits in the order TurnToFace ranks them, with Spades the highest.
	public enum Suit
	{
		Diamonds = 1,
		Clubs,
		Hearts,
		Spades
	}

	// Valued in tens, so that a suit can be added without reaching the next rank.
	public enum FaceValue
	{
		Two = 20,
		Three = 30,
		Four = 40,
		Five = 50,
		Six = 60,
		Seven = 70,
		Eight = 80,
		Nine = 90,
		Ten = 100,
		Jack = 110,
		Queen = 120,
		King = 130,
		Ace = 140
	}

	public Suit suit;
	public FaceValue faceValue;

	/// <summary>
	/// Ranks a card by face value, then by suit.
	/// </summary>
	public int GetOverallValue()
	{
		return (int)faceValue + (int)suit;
	}
}
