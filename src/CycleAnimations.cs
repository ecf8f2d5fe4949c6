/*
 * Plays each animation clip on the object once, in turn, returning to the first after the last.
 */
using UnityEngine;
using System.Collections.Generic;

public class CycleAnimations : MonoBehaviour {
	
	List<AnimationState> _anims;
	AnimationState _currentState;
	int offset = -1;
	// Use this for initialization
	void Start () {

		_anims = new List<AnimationState>();
		
		foreach(AnimationState s in animation)
		{
			s.wrapMode = WrapMode.Once;
			_anims.Add (s); 
		}

	}
	
	// Update is called once per frame
	void Update () {
		
		if(!animation.isPlaying)
		{
			// Offset starts at -1, so the first idle frame plays clip 0.
			offset ++;
			if(offset >= _anims.Count){
				offset = 0;
				}
			animation.CrossFade(_anims[offset].name);
		}
	}
}
