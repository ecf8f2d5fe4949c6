/*
 * Applies the assigned mask material as this object's shared renderer material once at startup.
 */
using UnityEngine;

public class MaskOutBehaviour : MonoBehaviour
{
    #region PUBLIC_MEMBERS

    public Material maskMaterial;

    #endregion // PUBLIC_MEMBERS


    #region MONOBEHAVIOUR_METHODS

    // Use this for initialization
    void Start () 
	{
        renderer.sharedMaterial = maskMaterial;    
	}

    #endregion // MONOBEHAVIOUR_METHODS
}
