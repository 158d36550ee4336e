using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A component-based "master clock", in the sense that it implements callbacks which are triggered at regular intervals.
/// It uses two timer modes, one which depends of the scaled time of the game, and one that is always realtime.
/// The scaled timer is used for the overall "game passage of time" handling, the realtime timer is used for things that
/// should always only depend on time passed in the real world and not be influenced by e.g. changing Time.timeScale.
/// </summary>
public class MasterTimer : MonoBehaviour {

   /// <summary>
   /// Represents which time source to use for a timer callback.
   /// </summary>
   public enum Mode {
      Realtime,
      Scaled
   }

   // This is a callback function that will be passed the time in seconds that have passed since the last tick
   public delegate void TickCallback(int secondsSinceLastTick);

   // Collections of tick callbacks and their associated timing data
   private static List<TickCallback> callbacksRT = new List<TickCallback>();
   /// <summary>
   /// The three RT lists are parallel and must stay index-aligned; register and deregister always
   /// add or remove at the same index in all three.
   /// </summary>
   private static List<int> intervalDurationsRT = new List<int>();
   private static List<int> secondsUntilNextTicksRT = new List<int>();
   private static List<TickCallback> callbacksSC = new List<TickCallback>();
   /// <summary>
   /// The three SC lists follow the same parallel-index rule as the realtime ones.
   /// </summary>
   private static List<int> intervalDurationsSC = new List<int>();
   private static List<int> secondsUntilNextTicksSC = new List<int>();

   // Store last tick times, for realtime and scaled times, respectively
   private float lastTickTimeRT;
   /// <summary>
   /// Both start from realtime, so the scaled clock advances by real seconds multiplied by the
   /// current timeScale.
   /// </summary>
   private float lastTickTimeSC;

   private void Awake() {
      // Initialize tick times here, not when the level is loaded!
      // This is to make clock seamless in the window and pane switches.
      lastTickTimeRT = Time.realtimeSinceStartup;
      // Starting the scaled clock at the same real instant means both modes begin counting from
      // zero elapsed seconds.
      lastTickTimeSC = lastTickTimeRT;
   }

   // Counts down the intervals of all callbacks by the whole seconds passed, and invokes those that are due
   private void Update() {
      float now = Time.realtimeSinceStartup;
      int remaining, interval, nextTick, passed;
      // Realtime callbacks
      int elapsedRT = Mathf.FloorToInt(now - lastTickTimeRT);
      if (elapsedRT >= 1) {
         TickCallback[] snapshotRT = callbacksRT.ToArray();
         for (int s = 0; s < snapshotRT.Length; s++) {
            int i = callbacksRT.IndexOf(snapshotRT[s]);
            if (i < 0) {
               continue;
            }
            secondsUntilNextTicksRT[i] -= elapsedRT;
            remaining = secondsUntilNextTicksRT[i];
            if (remaining > 0) {
               continue;
            }
            interval = intervalDurationsRT[i];
            // Worked example: interval 5, remaining -7 after a long gap gives passed 12, remainder
            // 2, passed 10, so the callback gets two whole intervals and fires again in 3 seconds.
            passed = interval - remaining;
            nextTick = passed % interval;
            passed -= nextTick;
            nextTick = interval - nextTick;
            // A zero remainder already gives a full interval; only an interval below 1 can leave
            // nextTick at zero or below, and then the full interval is scheduled.
            if (nextTick <= 0) {
               nextTick = interval;
            }
            secondsUntilNextTicksRT[i] = nextTick;
            // The list is copied before the loop, so a callback that registers or deregisters
            // during the loop cannot shift indices or run past the list end.
            callbacksRT[i](passed);
         }
         // Resetting to now drops the fractional part of the elapsed time, so the clock can drift
         // slightly behind real time.
         lastTickTimeRT = now;
      }
      // Scaled callbacks
      if (Time.timeScale <= 0f) {
         lastTickTimeSC = now;
      }
      int elapsedSC = Mathf.FloorToInt((now - lastTickTimeSC) * Time.timeScale);
      if (elapsedSC >= 1) {
         TickCallback[] snapshotSC = callbacksSC.ToArray();
         for (int s = 0; s < snapshotSC.Length; s++) {
            int i = callbacksSC.IndexOf(snapshotSC[s]);
            if (i < 0) {
               continue;
            }
            secondsUntilNextTicksSC[i] -= elapsedSC;
            remaining = secondsUntilNextTicksSC[i];
            if (remaining > 0) {
               continue;
            }
            interval = intervalDurationsSC[i];
            passed = interval - remaining;
            nextTick = passed % interval;
            passed -= nextTick;
            nextTick = interval - nextTick;
            if (nextTick <= 0) {
               nextTick = interval;
            }
            secondsUntilNextTicksSC[i] = nextTick;
            callbacksSC[i](passed);
         }
         lastTickTimeSC = now;
      }
   }

   /// <summary>
   /// Clears out all callbacks. Necessary when level is reloaded.
   /// </summary>
   public static void Initialize() {
      // The lists are static, so they outlive scene loads; without this, callbacks from destroyed
      // objects would still be invoked.
      callbacksRT.Clear();
      intervalDurationsRT.Clear();
      secondsUntilNextTicksRT.Clear();
      callbacksSC.Clear();
      intervalDurationsSC.Clear();
      secondsUntilNextTicksSC.Clear();
   }

   /// <summary>
   /// Registers a callback to this master timer, to be invoked in simulated seconds which have passed since the last tick.
   /// </summary>
   public static void RegisterCallback(TickCallback callback, int intervalDurationSeconds, Mode mode) {
      switch (mode) {
         case Mode.Realtime:
            // Duplicates are rejected because IndexOf in deregistration would only find the first
            // copy. The same delegate may still be registered once in each mode.
            if (callbacksRT.Contains(callback)) {
               Debug.LogWarning("Trying to register an already registered tick callback! Ignoring.");
               return;
            }
            callbacksRT.Add(callback);
            // An interval of 0 or less is not rejected, and the modulo in Update would then divide
            // by zero.
            intervalDurationsRT.Add(intervalDurationSeconds);
            // The first tick is due one full interval after registration.
            secondsUntilNextTicksRT.Add(intervalDurationSeconds);
            break;
         case Mode.Scaled:
            if (callbacksSC.Contains(callback)) {
               Debug.LogWarning("Trying to register an already registered tick callback! Ignoring.");
               return;
            }
            callbacksSC.Add(callback);
            intervalDurationsSC.Add(intervalDurationSeconds);
            secondsUntilNextTicksSC.Add(intervalDurationSeconds);
            break;
         default:
            Debug.LogError("Unknown master timer mode " + mode + "!");
            break;
      }
   }

   /// <summary>
   /// Deregisters a callback from this master timer, so it is no longer invoked.
   /// </summary>
   public static void DeregisterCallback(TickCallback callback, Mode mode) {
      switch (mode) {
         case Mode.Realtime:
            int rtIndex = callbacksRT.IndexOf(callback);
            if (rtIndex < 0) {
               Debug.LogWarning("Trying to deregister an already unregistered tick callback! Ignoring.");
               return;
            }
            callbacksRT.RemoveAt(rtIndex);
            intervalDurationsRT.RemoveAt(rtIndex);
            secondsUntilNextTicksRT.RemoveAt(rtIndex);
            break;
         case Mode.Scaled:
            int scIndex = callbacksSC.IndexOf(callback);
            if (scIndex < 0) {
               Debug.LogWarning("Trying to deregister an already unregistered tick callback! Ignoring.");
               return;
            }
            callbacksSC.RemoveAt(scIndex);
            intervalDurationsSC.RemoveAt(scIndex);
            secondsUntilNextTicksSC.RemoveAt(scIndex);
            break;
         default:
            Debug.LogError("Unknown master timer mode " + mode + "!");
            break;
      }
   }

   /// <summary>
   /// Returns a string in commonly known, all-numeric clock format. Format varies for hours/days.
   /// </summary>
   public static string GetClockTimeString(int secondsCount) {
      int days, hours, minutes, seconds;
      // Negative input gives negative components, which the formats below do not handle specially.
      ComputeTimeComponents(secondsCount, out days, out hours, out minutes, out seconds);
      string text = string.Empty;
      if (days > 0) {
         // Example: 90061 seconds gives "1:01:01:01", while 3661 gives "1:01:01" because leading
         // units are shown without padding.
         text = days.ToString() + ":" + hours.ToString("D2") + ":" + minutes.ToString("D2") + ":";
      } else if (hours > 0) {
         text = hours.ToString() + ":" + minutes.ToString("D2") + ":";
      } else {
         text = minutes.ToString() + ":";
      }
      return text + seconds.ToString("D2");
   }

   /// <summary>
   /// Returns a descriptive text of the time, in the format nn days nn hours, nn hours nn minutes, nn minutes nn seconds, or nn seconds.
   /// </summary>
   public static string GetDescriptiveTimeString(int secondsCount) {
      int days, hours, minutes, seconds;
      ComputeTimeComponents(secondsCount, out days, out hours, out minutes, out seconds);
      string text = string.Empty;
      if (days > 0) {
         // Only the two largest non-zero units are shown, so 90061 seconds gives days and hours
         // and drops the minutes and seconds.
         text += days + " " + LocalizationDB.GetStringForID(28) + " ";
         text += hours + " " + LocalizationDB.GetStringForID(19);
      } else if (hours > 0) {
         text += hours + " " + LocalizationDB.GetStringForID(19) + " ";
         text += minutes + " " + LocalizationDB.GetStringForID(20);
      } else if (minutes > 0) {
         text += minutes + " " + LocalizationDB.GetStringForID(20) + " ";
         text += seconds + " " + LocalizationDB.GetStringForID(21);
      } else {
         text += seconds + " " + LocalizationDB.GetStringForID(21);
      }
      return text;
   }

   /// <summary>
   /// Returns the time in the format hh:mm from a java timestamp (milliseconds since 1.1.1970).
   /// </summary>
   public static string TimeStringFromJavaTimestamp(long javaTimestamp, bool withDayName = false) {
      System.DateTime javaBaseTimestamp = new System.DateTime(1970, 1, 1);
      // Dividing before multiplying drops the milliseconds, truncating to whole seconds, and keeps
      // the product smaller.
      long convertedJavaTimestampInWindowsTicks = javaTimestamp / 1000 * 10000000;
      // The base DateTime has Unspecified kind, so ToLocalTime treats it as UTC and converts to
      // the device's local zone.
      var date = new System.DateTime(javaBaseTimestamp.Ticks + convertedJavaTimestampInWindowsTicks).ToLocalTime();
      if (withDayName) {
         string day = "";
         switch (date.DayOfWeek) {
            case System.DayOfWeek.Monday:
               day = LocalizationDB.GetStringForID(261);
               break;
            case System.DayOfWeek.Tuesday:
               day = LocalizationDB.GetStringForID(262);
               break;
            case System.DayOfWeek.Wednesday:
               day = LocalizationDB.GetStringForID(263);
               break;
            case System.DayOfWeek.Thursday:
               day = LocalizationDB.GetStringForID(264);
               break;
            case System.DayOfWeek.Friday:
               day = LocalizationDB.GetStringForID(265);
               break;
            case System.DayOfWeek.Saturday:
               day = LocalizationDB.GetStringForID(266);
               break;
            case System.DayOfWeek.Sunday:
               day = LocalizationDB.GetStringForID(267);
               break;
         }
         return day + date.ToString(" HH:mm");
      } else {
         return date.ToString("HH:mm");
      }
   }

   // Computes time components for a given amount of seconds
   private static void ComputeTimeComponents(int secondsCount, out int days, out int hours, out int minutes, out int seconds) {
      days = secondsCount / 86400;
      secondsCount -= days * 86400;
      hours = secondsCount / 3600;
      secondsCount -= hours * 3600;
      minutes = secondsCount / 60;
      secondsCount -= minutes * 60;
      seconds = secondsCount;
   }
}
