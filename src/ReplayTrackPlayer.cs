using System;
using UnityEngine;

/// <summary>
/// Plays back one entity's ReplayTrack one Tick call at a time and raises an event for each
/// recorded entry. Once IsInactive is true, further Tick calls only log a warning.
/// </summary>
public class ReplayTrackPlayer {
    // Delegate data type representing methods for event callback purposes.
    public delegate void ReplayActHandler(Vector3 targetPosition);
    public delegate void ReplayDespawnHandler(Vector3 position);
    public delegate void ReplayHealthHandler(ushort healthValue);
    public delegate void ReplayIdleHandler();
    public delegate void ReplayMoveHandler(Vector3 startPosition, Vector3 stopPosition, float duration);
    public delegate void ReplaySpawnHandler(Vector3 position);

    // Delegate instance members for event callback purposes.
    public event ReplayActHandler OnAct;
    public event ReplayDespawnHandler OnDespawn;
    public event ReplayHealthHandler OnHealth;
    public event ReplayIdleHandler OnIdle;
    public event ReplayMoveHandler OnMove;
    public event ReplaySpawnHandler OnSpawn;

    // Tick counter for keeping track of the time-space continuum.
    private int tickStartEventIndex;
    private uint ticksUntilNextEvent;

    // Terminal state for telling us when we are done manually.
    private bool isInactive;

    // Current data set providing information on what to do when.
    private ReplayTrack track;

    // Constructors
    /// <summary>
    /// Constructs a replay track player with a specified reference track that serves as its data.
    /// </summary>
    /// <param name="data">The replay track to playback.</param>
    internal ReplayTrackPlayer(ReplayTrack data) {
        this.track = data;
        this.track.Initialize();
    }

    // Properties
    /// <summary>
    /// Allows the code to ask to which entity this track refers.
    /// </summary>
    /// <returns>The entity ID.</returns>
    public ushort EntityIndex {
        get {
            return track.EntityIndex;
        }
    }

    // Methods -- Public
    /// <summary>
    /// Query the player instance to find out if the track contains an event reference of a certain type.
    /// </summary>
    /// <param name="type">The event type to look for.</param>
    /// <returns><c>true</c> if the reference track contains an event of the specified type, <c>false</c> otherwise.</returns>
    public bool HasEventOfType(byte type) {
        // Any index above -1 counts as found.
        return (track.ScanNextEventIndexOfType(type, -1) > -1);
    }

    // Properties -- Internal
    /// <summary>
    /// Tells whether this track player has completed its playback or not.
    /// </summary>
    internal bool IsInactive {
        get {
            return isInactive;
        }
    }

    // Methods -- Internal
    /// <summary>
    /// Start players on their journey through the timestream.
    /// </summary>
    internal void StartPlayback() {
        // Inactive players are not worth much.
        if (track.EventCount <= 0) {
            // An empty track goes terminal right away, so Tick never reads index 0 of a track that
            // has no events.
            isInactive = true;
            return;
        }

        // Make the first encoded waiting ticks count by skipping them.
        // Note that this does not automatically cause the event behind index 0 to be executed.
        ticksUntilNextEvent = track.GetTicksToWaitAtIndex(0);
    }

    /// <summary>
    /// Perform a single time step of the playback.
    /// </summary>
    internal void Tick() {
        // Inactive players should not exist here, warn about this and get out.
        if (isInactive == true) {
            Debug.LogWarning("Trying to tick the inactive replay track player of entity #" + track.EntityIndex + ".");
            return;
        }

        // Figure out if we should take time off based on our current time travel state.
        if (ticksUntilNextEvent > 0) {
            ticksUntilNextEvent--;
            return;
        }

        // If we do not cease now, the player continues to process events.
        // Figure out how many events there are to execute on this very tick, noting that duplicated statements are somewhat nasty.
        int tickEventCount = track.ScanTickEventCount(tickStartEventIndex);
        ExecuteEvents(tickStartEventIndex, tickEventCount);

        // Move on to the next bunch of events to process, stoppping otherwise.
        tickStartEventIndex += tickEventCount;
        if (tickStartEventIndex < track.EventCount) {
            // The current tick already counts as the first waited tick, hence the decrement. A
            // stored wait of 2 gives 1 here, the next Tick brings it to 0, and the one after
            // executes, so the groups run two ticks apart.
            ticksUntilNextEvent = track.GetTicksToWaitAtIndex(tickStartEventIndex);
            if (ticksUntilNextEvent > 0) {
                ticksUntilNextEvent--;
            }
        }
        else {
            // Past the last event the player becomes terminal.
            isInactive = true;
        }
    }

    /// <summary>
    /// Execute all events singled out by a starting index and the number of events to execute.
    /// </summary>
    /// <param name="tickFirstIndex">Starting event index in the referenced track for this tick.</param>
    /// <param name="tickEventCount">Number of events to execute relative to starting event index.</param>
    private void ExecuteEvents(int tickFirstIndex, int tickEventCount) {
        byte eventType;
        ushort eventValue;
        int tickCurrentIndex = tickFirstIndex;

        // Handle values and delegate callbacks for all current events,
        // then move on to the next few events possibly sharing this tick.
        ReplayEvent replayEvent;
        // i only bounds the loop; tickCurrentIndex is the index actually read. A return from the
        // switch skips the rest of the group.
        for (int i = tickFirstIndex; i < (tickFirstIndex + tickEventCount); i++) {

            // Pretty straightforward initializations.
            replayEvent = track.PeekEvent(tickCurrentIndex);
            eventType = replayEvent.EventType;
            eventValue = replayEvent.Value;

            switch (eventType) {
                case ReplayEventTypes.Spawn:
                    DebugLogger.AddLine("Entity #" + track.EntityIndex + " spawns at position #" + eventValue + " in tick " + ReplayManager.TickCount + " (encoded wait ticks: " + replayEvent.TicksToWait + ")");
                    if (OnSpawn != null) {
                        // Positions are stored as a quantized ushort; the logged "position #" is
                        // that raw value, not world coordinates.
                        Vector3 spawningPosition = GeneralHelper.ComputeDequantizedWorldPosition(eventValue);
                        OnSpawn(spawningPosition);
                    }
                    break;
                case ReplayEventTypes.Despawn:
                    // Actual despawn does not need any additional metadata.
                    DebugLogger.AddLine("Entity #" + track.EntityIndex + " despawns at position #" + eventValue + " in tick " + ReplayManager.TickCount + " (encoded wait ticks: " + replayEvent.TicksToWait + ")");
                    if (OnDespawn != null) {
                        Vector3 despawningPosition = GeneralHelper.ComputeDequantizedWorldPosition(eventValue);
                        OnDespawn(despawningPosition);
                    }

                    // This event should be last for any track, be it ended by the data itself or otherwise.
                    isInactive = true;
                    break;
                case ReplayEventTypes.Idle:
                    // Idle waiting does not need any additional metadata.
                    DebugLogger.AddLine("Entity #" + track.EntityIndex + " idles in tick " + ReplayManager.TickCount + " (encoded wait ticks: " + replayEvent.TicksToWait + ")");
                    if (OnIdle != null) {
                        OnIdle();
                    }
                    break;
                case ReplayEventTypes.Act:
                    DebugLogger.AddLine("Entity #" + track.EntityIndex + " acts towards position #" + eventValue + " in tick " + ReplayManager.TickCount + " (encoded wait ticks: " + replayEvent.TicksToWait + ")");
                    Vector3 targetPosition = GeneralHelper.ComputeDequantizedWorldPosition(eventValue);
                    if (OnAct != null) {
                        OnAct(targetPosition);
                    }
                    break;
                case ReplayEventTypes.Health:
                    DebugLogger.AddLine("Entity #" + track.EntityIndex + " sets health to " + eventValue + " in tick " + ReplayManager.TickCount + " (encoded wait ticks: " + replayEvent.TicksToWait + ")");
                    if (OnHealth != null) {
                        OnHealth(eventValue);
                    }
                    break;
                case ReplayEventTypes.Move:
                    DebugLogger.AddLine("Entity #" + track.EntityIndex + " moves to position #" + eventValue + " in tick " + ReplayManager.TickCount + " (encoded wait ticks: " + replayEvent.TicksToWait + ")");

                    if (OnMove != null) {
                        // Any move will include both a start and an end point, but any end point could be broken off in the middle.
                        // Hence we must find an algorithm that captures the "very last" position.
                        int positionEventTick = track.ScanNextEventIndexSkippingType(ReplayEventTypes.Health, tickCurrentIndex);
                        ReplayEvent positionEvent = track.PeekEvent(positionEventTick);

                        // The "current position" displays a start.
                        Vector3 startPosition = GeneralHelper.ComputeDequantizedWorldPosition(eventValue);
                        Vector3 stopPosition = startPosition;
                        float duration = 0;

                        // We assume any destination entry that is not the next not to this entry is an artifact. We are not doing mathematics here, we are doing biochemistry.
                        if ((positionEventTick > tickCurrentIndex) && (positionEvent.EventType == ReplayEventTypes.Move)) {
                            stopPosition = GeneralHelper.ComputeDequantizedWorldPosition(positionEvent.Value);

                            // Number of ticks times a little more than the recording frame length (tick) in milliseconds times seconds. Too much trouble to put this all into constants.
                            duration = 0.001f * (track.GetTicksBetween(tickCurrentIndex, positionEventTick) * 50);
                        }

                        // If the movement is old or broken off, this will end up in 0, meaning "no fade, just place" in our form of interpolation.
                        OnMove(startPosition, stopPosition, duration);
                    }

                    break;
                case ReplayEventTypes.TimingGap:
                    // We do not use these events as of now.
                    break;
                default:
                    // Unknown types stop the whole replay, not just this track. Tick still
                    // advances tickStartEventIndex after this returns.
                    Debug.LogWarning("Cannot process invalid event type ID " + eventType + "! Stopping corrupt replay.");
                    ReplayManager.PlaybackStop();
                    return;
            }

            // For loop term statements.
            tickCurrentIndex++;
        }
    }
}
