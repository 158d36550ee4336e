using UnityEngine;

/// <summary>
/// Records one entity's events into a ReplayTrack. Each entry stores the ticks waited since the
/// previous entry in one byte, and longer waits are split off into TimingGap entries.
/// </summary>
public class ReplayTrackRecorder {
    // Tick counter for keeping track of the time-space continum.
    private int tickStartEventIndex;
    private uint ticksUntilNextEvent;

    // Terminal state for telling us when we are done manually.
    private bool isInactive;
    private bool isLastTick;

    // Current data set providing information on when what needs to happen.
    private ReplayTrack track;

    // Constructors
    /// <summary>
    /// Constructs a replay track recorder based on a specified reference track that is expected to hold the relevant data.
    /// </summary>
    /// <param name="data">Data track object to record the events into.</param>
    /// <param name="startTick">Number of ticks to start after, allowing to start a recording without events.</param>
    internal ReplayTrackRecorder(ReplayTrack data, uint startTick) {
        this.track = data;
        this.track.Initialize();

        // Preloading the wait means the first recorded event carries the ticks that passed before
        // recording started.
        this.ticksUntilNextEvent = startTick;
    }

    // Properties -- Internal
    /// <summary>
    /// Allows to find out if there are any remaining ticks to record anything.
    /// </summary>
    internal bool IsInactive {
        get {
            return isInactive;
        }
    }

    // Methods -- Public
    /// <summary>
    /// Query the instance for the entity it is supposed to record.
    /// </summary>
    /// <returns>The entity ID.</returns>
    public ushort GetEntityIndex() {
        return track.EntityIndex;
    }

    /// <summary>
    /// Records events as they happen with an associated calm down phase after it.
    /// </summary>
    /// <param name="eventType">The type of event that happens in this entity and tick.</param>
    /// <param name="value">An inline value depending on the event type.</param>
    public void RecordEvent(byte eventType, ushort value) {
        // Discard events if we are expected to do so, and warn a little to avoid that people do forget this.
        if ((isInactive == true) || (isLastTick == true)) {
            Debug.LogWarning("Discarding event record of type " + ReplayEventTypes.GetName(eventType) + " for inactive replay track recorder of entity #" + track.EntityIndex + ".");
            return;
        }

        // We need to add no-op events to compress the long waiting times.
        while (ticksUntilNextEvent > 255) {
            ticksUntilNextEvent -= 255;

            // This is a mathematical remainder operation.
            byte longTick = (byte)(255 & (ticksUntilNextEvent / 256));
            ticksUntilNextEvent -= (longTick * 256u);

            track.RecordEvent(ReplayEventTypes.TimingGap, longTick, 0);
        }

        // The remainder fits, do just as initially planned.
        track.RecordEvent(eventType, (byte)ticksUntilNextEvent, value);
        // Resetting here gives any further event in the same tick a wait of 0.
        ticksUntilNextEvent = 0;

        // As despawn is expected to be the last event, make it terminal.
        if (eventType == ReplayEventTypes.Despawn) {
            // From here on RecordEvent discards input, and the next Tick makes the recorder
            // inactive after logging this tick's events.
            isLastTick = true;
        }
    }

    // Methods -- Internal
    /// <summary>
    /// Wait procedure that we use in place of a sleep, to not stall the main thread, mostly for performance reasons.
    /// </summary>
    internal void Tick() {
        // Inactive recorders should not exist here, warn about this and get out.
        if (isInactive == true) {
            Debug.LogWarning("Trying to tick the inactive replay track recorder of entity #" + track.EntityIndex + ".");
            return;
        }

        // Simple tracking mechanisms to be as fast as we can be.
        int eventsInTick = track.EventCount - tickStartEventIndex;
        if (eventsInTick > 0) {
            DebugLogTickEvents();
            tickStartEventIndex = track.EventCount;
        }

        // Shut the recorder down as soon as we do not expect it to run anymore.
        if (isLastTick == true) {
            isInactive = true;
            return;
        }

        // If we do not cease, merely continue waiting.
        ticksUntilNextEvent++;
    }

    // Methods -- Private
    /// <summary>
    /// Generates debug logging messages for events that are generated during this very tick.
    /// This requires advance knowledge of the event to record, as the tick usually ends before the recorded event does.
    /// </summary>
    private void DebugLogTickEvents() {
        ReplayEvent replayEvent;
        byte eventType;
        ushort eventValue;

        for (int i = tickStartEventIndex; i < track.EventCount; i++) {
            replayEvent = track.PeekEvent(i);
            eventType = replayEvent.EventType;
            eventValue = replayEvent.Value;

            switch (eventType) {
                case ReplayEventTypes.Spawn:
                    DebugLogger.AddLine("Entity #" + track.EntityIndex + " spawns at position #" + eventValue + " in tick " + ReplayManager.TickCount + " (encoded wait ticks: " + replayEvent.TicksToWait + ")");
                    break;
                case ReplayEventTypes.Despawn:
                    DebugLogger.AddLine("Entity #" + track.EntityIndex + " despawns at position #" + eventValue + " in tick " + ReplayManager.TickCount + " (encoded wait ticks: " + replayEvent.TicksToWait + ")");
                    break;
                case ReplayEventTypes.Idle:
                    DebugLogger.AddLine("Entity #" + track.EntityIndex + " idles in tick " + ReplayManager.TickCount + " (encoded wait ticks: " + replayEvent.TicksToWait + ")");
                    break;
                case ReplayEventTypes.Act:
                    DebugLogger.AddLine("Entity #" + track.EntityIndex + " acts towards position #" + eventValue + " in tick " + ReplayManager.TickCount + " (encoded wait ticks: " + replayEvent.TicksToWait + ")");
                    break;
                case ReplayEventTypes.Health:
                    DebugLogger.AddLine("Entity #" + track.EntityIndex + " sets health to " + eventValue + " in tick " + ReplayManager.TickCount + " (encoded wait ticks: " + replayEvent.TicksToWait + ")");
                    break;
                case ReplayEventTypes.Move:
                    DebugLogger.AddLine("Entity #" + track.EntityIndex + " moves to position #" + eventValue + " in tick " + ReplayManager.TickCount + " (encoded wait ticks: " + replayEvent.TicksToWait + ")");
                    break;
                case ReplayEventTypes.TimingGap:
                    break;
                default:
                    Debug.LogWarning("Cannot process invalid event type ID " + eventType + " for entity #" + track.EntityIndex + "! Stopping corrupt replay.");
                    // An unknown type here stops replay playback through ReplayManager as well.
                    ReplayManager.PlaybackStop();
                    return;
            }
        }
    }
}
