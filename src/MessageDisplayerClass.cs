/*
 * Declares an empty component that requires a GUIText on its object.
 */
using UnityEngine;

[RequireComponent (typeof (GUIText))]
public class MessageDisplayerClass : MonoBehaviour {

}
