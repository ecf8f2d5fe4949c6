/*
 * Holds one public per-piece scale factor, defaulting to 1.
 */
using UnityEngine;

public class PieceScaleMultiplier : MonoBehaviour {

	public float Scale = 1;
}
