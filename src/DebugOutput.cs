/*
 * Keeps the last awakened instance as a static handle and forwards enqueued messages to the active
 * OnscreenMessages with its default color. OnGUI draws the head of this component's own queue,
 * with a button beneath that dequeues it.
 */
#define ACTIVE_DEBUG
using UnityEngine;
using System.Collections.Generic;

public class DebugOutput : MonoBehaviour {

   public Rect MessageArea = new Rect(16, 16, 512, 72);
   public Rect ButtonArea = new Rect(16, 4, 64, 32);
   public GUIStyle TextStyle = new GUIStyle();

   private Queue<string> messages = new Queue<string>();

   // Instance pointer
   private static DebugOutput activeInstance = null;
   public static DebugOutput ActiveInstance {
      get { return activeInstance; }
   }

   public void Enqueue(string message) {
      // With no OnscreenMessages instance, the message is dropped.
      if (OnscreenMessages.ActiveInstance != null) {
         OnscreenMessages.ActiveInstance.Enqueue(message, OnscreenMessages.ActiveInstance.defaultColor, true);
      }
   }

   private void Awake() {
      activeInstance = this;
      // With the defaults, the button's y becomes 4 + 16 + 72 = 92, just below the message area.
      ButtonArea.y += MessageArea.y + MessageArea.height;
   }

   private void OnGUI() {
      if (messages.Count > 0) {
         GUI.Label(MessageArea, messages.Peek(), TextStyle);
         if (GUI.Button(ButtonArea, "X")) {
            messages.Dequeue();
         }
      }
   }
}
