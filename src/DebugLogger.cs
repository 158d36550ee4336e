/*
 * Static clear, add-line and file-write calls that keep no state.
 */
using UnityEngine;

public static class DebugLogger {

   public static void Clear() {
   }

   public static void AddLine(string line) {
   }

   public static void Write(string filePath) {
   }
}
