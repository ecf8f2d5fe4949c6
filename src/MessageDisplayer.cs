/*
 * Shows queued text messages that scroll up from a fixed start row and fade in and out, with
 * optional per-segment colours. MessageDisplayer queues sample messages and draws them. Message
 * keeps a static queue, a visible list and a timer shared by all messages. Display must run once
 * per frame: it draws and prunes the visible messages, then either nudges the newest one upward
 * or, once its row is clear and a second has passed, moves the next queued message in.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

[RequireComponent (typeof (GUIText))]
public class MessageDisplayer : MonoBehaviour {
    void Start () {

        Message.QueueMessage("Hello");
        Message.QueueMessage("World");
        Message.QueueMessage("From");
        Message.QueueMessage("1,0.4,0.5:WhyDoIDoIt|0.3,0.4,1: Can you tell me?|1,1,1: Thought not...");

    }
    void OnGUI () {
        // OnGUI runs several times per frame, so drawing only on Repaint keeps motion and fades to
        // one step per frame.
        if (Event.current.type.Equals(EventType.Repaint)) {
            Message.Display();
        }
        if (GUI.Button(new Rect(40,40,200,20), "Push Me")) {
            Message.QueueMessage("Another message");
        }
    }

}

public class Message {
    public static List<Message> messages = new List<Message>();
    static List<Message> queue = new List<Message>();

    static float lastTime = 0;
    static float fadeY = 300;
    static float fadeTime = 10;
    static Vector2 messageStartPosition = new Vector2(10, 400);
    static float movePerSecond = 40;
    static float spacingTime = 1;
    static float verticalSpacing = 25;
    string message = string.Empty;
    Vector2 position;
    bool visible = true;
    float alpha;
    float startTime;

    static Message() {
        // Rounds the start height down to a multiple of the row spacing so the row test in Display
        // lines up; 400 with spacing 25 stays 400.
        messageStartPosition.y -= messageStartPosition.y%verticalSpacing;
    }

    Message(string newMessage) {
        message = newMessage;
        position = new Vector2(messageStartPosition.x, messageStartPosition.y - messageStartPosition.y%verticalSpacing);
    }

    public static void QueueMessage(string message) {
        queue.Add(new Message(message));
    }
    public static void Display() {
        // Iterates a copy so messages can be removed inside the loop.
        foreach (Message message in messages.ToList() ) {
            message.Draw();
            if (!message.visible) {
                messages.Remove(message);
            }
        }
        if (queue.Count > 0 && (Time.time - lastTime > spacingTime)) {
            // The newest message still occupies the start row while floor((y+24)/25) equals 16,
            // that is while y is at or above 376. It rises 40 per second and the others follow 25
            // apart, so scrolling only happens while something waits in the queue.
            if (messages.Count > 0 && Mathf.Floor( (messages[0].position.y + verticalSpacing - 1)/verticalSpacing) == Mathf.Floor(messageStartPosition.y/verticalSpacing) ) {
                messages[0].position.y -= Time.deltaTime * movePerSecond;
                for (int index = 1; index < messages.Count; index++) {
                    messages[index].position.y = messages[index - 1].position.y - verticalSpacing;
                }
            }
            else {
                var newMessage = queue[0];
                queue.RemoveAt(0);
                messages.Insert(0, newMessage);
                newMessage.startTime = Time.time;
                lastTime = Time.time;
            }
        }
    }

    void Draw() {
        Color color = GUI.color;
        GUI.color = new Color(
            GUI.color.r,
            GUI.color.g,
            GUI.color.b,
            alpha * color.a
        );
        DrawGuiString(message, position);
        GUI.color = color;

        // Fades out at 0.25 per second once y drops below 300 or the message is older than 10
        // seconds, so a full fade takes 4 seconds. Fading in takes 0.2 seconds, and alpha starts
        // at 0.
        if (position.y < fadeY || Time.time - startTime > fadeTime) {
            alpha = Mathf.Clamp01( alpha - (Time.deltaTime * 0.25f) );
            if (alpha == 0) {
                visible = false;
            }
        }
        else {
            alpha = Mathf.Clamp01( alpha + (Time.deltaTime * 5) );
        }
    }

    static void DrawGuiString(string guiString, Vector2 position) {
        if (guiString.IndexOf(":") == -1) {
            GUI.Label( new Rect(position.x, position.y, 1000,1000), guiString);
            return;
        }
        // The coloured form is r,g,b:text segments joined by |. For 1,0.4,0.5:WhyDoIDoIt the
        // segment draws in that colour with the current alpha, and each next segment starts 2
        // pixels after the previous text's width.
        var pairStarts = guiString.Split(new string[]{"|"}, StringSplitOptions.None);
        Color oldColor = GUI.color;
        var pairs = pairStarts.Select(s =>{
            var pair = s.Split(new string[]{":"}, StringSplitOptions.None);
            var color =pair[0].Split(new string[]{","}, StringSplitOptions.None).Select(c=>Convert.ToSingle(c, CultureInfo.InvariantCulture)).ToArray();            
            return new ColorPair
            {
                color = new Color(color[0], color[1], color[2], oldColor.a),
                text = pair[1]
            };

        }).ToArray();
        foreach (ColorPair pair in pairs) {
            GUI.color = pair.color;
            GUI.Label( new Rect(position.x, position.y, Screen.width,100), pair.text);
            position.x += GUI.skin.GetStyle("Label").CalcSize( new GUIContent(pair.text) ).x+2;
        }
        GUI.color = oldColor;
    }
    private class ColorPair {
        public string text;
        public Color color;
    }
}
