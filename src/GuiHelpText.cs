/*
 * Shows a paged help screen whose page index is ShowText, over the four instructions added in
 * Start. Each OnGUI pass hides Prev on page 0, relabels Next as Done on page 3 and draws nothing
 * once the index passes 3. Button presses change ShowText, so the new page shows on the next pass.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiHelpText : MonoBehaviour {
	public int ShowText = 0;

	public GUISkin Skin;

	List<string> instructions = new List<string>();

	public class HelpButton
	{
		public string Text { get;  set; }
	}

	void Start ()
	{
		instructions.Add("Welcome to wAR, our proof of concept AR game!  It's the classic card game of war with a twist.");
		instructions.Add("Please use a deck of official Hoyle(R) Poker-Size playing cards.");
		instructions.Add("Point the camera of your phone at the face cards and watch the game come to life!");
		instructions.Add("Thanks for trying the game out.  Please remember to leave some feedback!");
	}

	void Update () {
	
	}

	void OnGUI ()
	{
		HelpButton prevButton = new HelpButton { Text = "Prev" };
		HelpButton nextButton = new HelpButton { Text = "Next" };

		if (ShowText == 0)
		{
			prevButton = null;
		}

		if (ShowText == 3)
		{
			nextButton.Text = "Done";
		}

		// Pressing Done on page 3 moves ShowText to 4, which ends the screen here before
		// instructions is indexed out of range.
		if(ShowText > 3)
		{
			return;
		}

		ShowIntroText(instructions[ShowText], prevButton, nextButton);

	}

	private void ShowIntroText (string text, HelpButton prevButton, HelpButton nextButton) 
	{
				GUI.Label(new Rect(10f, 10f, Screen.width - 20, Screen.height - 20), text, "box");

		if (prevButton != null && GUI.Button(new Rect(Screen.width * 0.1f, Screen.height * 0.8f, Screen.width * 0.25f, Screen.height * 0.1f), prevButton.Text, Skin.button))
		{
			ShowText--;
		}

		if (nextButton != null && GUI.Button(new Rect(Screen.width * 0.65f, Screen.height * 0.8f, Screen.width * 0.25f, Screen.height * 0.1f), nextButton.Text, Skin.button))
		{
			ShowText++;
		}
	}
}
