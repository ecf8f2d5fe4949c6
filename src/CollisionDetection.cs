/*
 * Forwards each trigger entry, with its collider, as an Attacked message.
 */
using UnityEngine;

public class CollisionDetection : MonoBehaviour {

    public void OnTriggerEnter( Collider other ) {
        SendMessage("Attacked", other);
    }

    public void OnTriggerLeave( Collider other ) {
    }

}
