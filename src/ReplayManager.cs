/*
 * Records and plays back per-entity event tracks on a fixed 50 ms tick, and converts them to and
 * from a flat byte array. ReplayManager keeps its state in statics: a mode flag, a millisecond
 * accumulator driven from LateUpdate, pooled tracks indexed by entity number minus one, and a pool
 * of 64-event batches handed out by RequestEventBatch. RecordingStart or PlaybackStart must run
 * before recorders or players are allocated, since allocation is refused in the wrong mode.
 * ReplayEvent packs one event into four bytes and moves whole batches in and out of the buffer.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// One event: a type byte, a wait in ticks before it, and a 16-bit value, serialized as exactly
/// EventByteCount bytes with the value first.
/// </summary>
struct ReplayEvent {
	const int EventByteCount = 4;

	byte eventType;
	byte ticksToWait;
	ushort value;

	internal byte EventType {
		get { return this.eventType; }
	}

	internal byte TicksToWait {
		get { return this.ticksToWait; }
	}

	internal ushort Value {
		get { return this.value; }
	}

	internal void Set(byte eventType, byte ticksToWait, ushort value) {
		this.eventType = eventType;
		this.ticksToWait = ticksToWait;
		this.value = value;
	}

	/// <summary>
	/// There is no per-batch overhead, so 150 events need 600 bytes.
	/// </summary>
	internal static int ComputeSerializedTrackSize(int totalEventCount) {
		return totalEventCount * EventByteCount;
	}

	/// <summary>
	/// Writes totalEventCount events and returns the index just past the last byte written. Full
	/// 64-slot batches go first, then the partial last one: for 150 events remain is 22, two full
	/// batches give 128 events and the third adds 22, advancing the index by 600. Nothing here
	/// grows bytes, so the caller must size it first.
	/// </summary>
	internal static int SerializeToBytes(int totalEventCount, ref byte[] bytes, int startByteIndex, List<ReplayEvent[]> eventBatches) {
		int remainEventCount = totalEventCount % ReplayManager.BatchSize;
		int fullBatchCount = (totalEventCount - remainEventCount) / ReplayManager.BatchSize;
		int batchCount;
		if (remainEventCount > 0 && remainEventCount < ReplayManager.BatchSize) {
			batchCount = fullBatchCount + 1;
		}
		else {
			batchCount = fullBatchCount;
		}

		int i = 0;
		for (; i < fullBatchCount; i++) {
			ReplayEvent[] batch = eventBatches[i];
			for (int j = 0; j < ReplayManager.BatchSize; j++) {
				byte[] valueBytes = BitConverter.GetBytes(batch[j].value);
				for (int valueBytesIndex = 0; valueBytesIndex < valueBytes.Length; valueBytesIndex++) {
					bytes[startByteIndex++] = valueBytes[valueBytesIndex];
				}

				bytes[startByteIndex++] = batch[j].eventType;
				bytes[startByteIndex++] = batch[j].ticksToWait;
			}
		}

		if (i < batchCount) {
			ReplayEvent[] batch = eventBatches[i];
			for (int j = 0; j < remainEventCount; j++) {
				byte[] valueBytes = BitConverter.GetBytes(batch[j].value);
				for (int valueBytesIndex = 0; valueBytesIndex < valueBytes.Length; valueBytesIndex++) {
					bytes[startByteIndex++] = valueBytes[valueBytesIndex];
				}

				bytes[startByteIndex++] = batch[j].eventType;
				bytes[startByteIndex++] = batch[j].ticksToWait;
			}
		}

		return startByteIndex;
	}

	/// <summary>
	/// Makes sure eventBatches holds enough batches before reading: missing ones come from
	/// ReplayManager's pool, null entries are replaced and existing ones are zeroed, as are any
	/// extra trailing batches, so no stale events from an earlier load remain. Returns the index
	/// past the last byte read.
	/// </summary>
	internal static int DeserializeFromBytes(int totalEventCount, ref byte[] bytes, int startByteIndex, List<ReplayEvent[]> eventBatches) {
		int remainEventCount = totalEventCount % ReplayManager.BatchSize;
		int fullBatchCount;
		int totalBatchCount;
		// With 150 events this gives two full batches and three in total; with 128 events remain
		// is 0, so a third, zeroed batch is still kept and the remainder loop reads nothing into
		// it.
		if (remainEventCount < ReplayManager.BatchSize) {
			fullBatchCount = (totalEventCount - remainEventCount) / ReplayManager.BatchSize;
			totalBatchCount = fullBatchCount + 1;
		}
		else {
			fullBatchCount = totalEventCount / ReplayManager.BatchSize;
			totalBatchCount = fullBatchCount;
		}

		int i = 0;
		for (; i < totalBatchCount; i++) {
			if (i >= eventBatches.Count) {
				ReplayEvent[] newBatch = ReplayManager.RequestEventBatch();
				eventBatches.Add(newBatch);
			}
			else if (eventBatches[i] == null) {
				Debug.LogWarning("Invalid replay event batch found! Fixing.");
				ReplayEvent[] validBatch = ReplayManager.RequestEventBatch();
				eventBatches[i] = validBatch;
			}
			else {
				Array.Clear(eventBatches[i], 0, ReplayManager.BatchSize);
			}
		}

		for (; i < eventBatches.Count; i++) {
			Array.Clear(eventBatches[i], 0, ReplayManager.BatchSize);
		}

		i = 0;
		for (; i < fullBatchCount; i++) {
			ReplayEvent[] batch = eventBatches[i];
			for (int j = 0; j < ReplayManager.BatchSize; j++) {
				batch[j].value = BitConverter.ToUInt16(bytes, startByteIndex);
				startByteIndex += 2;
				batch[j].eventType = bytes[startByteIndex++];
				batch[j].ticksToWait = bytes[startByteIndex++];
			}
		}

		if (i < totalBatchCount) {
			ReplayEvent[] batch = eventBatches[i];
			for (int j = 0; j < remainEventCount; j++) {
				batch[j].value = BitConverter.ToUInt16(bytes, startByteIndex);
				startByteIndex += 2;
				batch[j].eventType = bytes[startByteIndex++];
				batch[j].ticksToWait = bytes[startByteIndex++];
			}
		}

		return startByteIndex;
	}
}

/// <summary>
/// Each entry in Names sits at the index equal to its constant, which GetName relies on.
/// </summary>
public struct ReplayEventTypes {
	internal const byte Invalid = 0;

	public const byte Spawn = 1;
	public const byte Despawn = 2;

	public const byte Idle = 3;
	public const byte Act = 4;
	public const byte Health = 5;
	public const byte Move = 6;

	internal const byte TimingGap = 7;

	static readonly string[] Names = { "Invalid", "Spawn", "Despawn", "Idle", "Act", "Health", "Move", "TimingGap" };

	/// <summary>
	/// Values past the table, such as 8, get a descriptive text instead of an index exception.
	/// </summary>
	internal static string GetName(byte typeID) {
		if (typeID >= ReplayEventTypes.Names.Length) {
			return "Unknown replay event type ID " + typeID;
		}

		return ReplayEventTypes.Names[typeID];
	}
}

/// <summary>
/// Scene component whose LateUpdate drives ticking; the other members are static and reach the
/// component through activeInstance, set in Awake.
/// </summary>
public class ReplayManager : MonoBehaviour {
	internal const uint TickDuration = 50;
	internal const int BatchSize = 64;

	private const int PoolIncrement = 8;
	private const int HeaderByteCount = 4;

	private const int Idle = 0;
	private const int Recording = 1;
	private const int Playback = 2;

	private static int mode = Idle;
	private static uint timeSinceLastTick = 0;
	private static uint currentTick = 0;
	/// <summary>
	/// Batches from eventBatchPool handed out since the last ClearEventBatches; they are never
	/// returned one at a time.
	/// </summary>
	private static int usedEvenBatchPoolCount = 0;
	/// <summary>
	/// Entities allocated so far; entity indices run from 1 to this value, and pooled tracks,
	/// recorders and players below it are in use.
	/// </summary>
	private static ushort entityCount = 0;

	private static List<ReplayEvent[]> eventBatchPool = new List<ReplayEvent[]>();
	private static List<ReplayTrack> trackPool = new List<ReplayTrack>();

	private static List<ReplayTrackRecorder> allRecorders = new List<ReplayTrackRecorder>();
	private static List<ReplayTrackRecorder> activeRecorders = new List<ReplayTrackRecorder>();

	private static List<ReplayTrackPlayer> allPlayers = new List<ReplayTrackPlayer>();
	private static List<ReplayTrackPlayer> activePlayers = new List<ReplayTrackPlayer>();

	/// <summary>
	/// Scratch list shared by RecordingUpdate and PlaybackUpdate, filled in ascending order and
	/// cleared after each use.
	/// </summary>
	private static List<int> deactivationIndices = new List<int>();

	private static ReplayManager activeInstance = null;

	public static event Action OnPlaybackStop;

	public static uint TickCount {
		get { return currentTick; }
	}

#region Recording
	/// <summary>
	/// Resets ticks, the batch pool and the recorder and player lists, then enables the component
	/// so LateUpdate starts ticking. Track objects in trackPool survive and are reused by
	/// AllocateTracks.
	/// </summary>
	public static void RecordingStart() {
		DebugLogger.AddLine("Battle ID: " + BattleManager.ActiveInstance.BattleID);
		DebugLogger.AddLine("Recording start");

		ReplayManager.mode = ReplayManager.Recording;

		timeSinceLastTick = 0;
		currentTick = 0;

		ClearEventBatches();
		allRecorders.Clear();
		activeRecorders.Clear();
		allPlayers.Clear();
		activePlayers.Clear();

		entityCount = 0;

		activeInstance.enabled = true;
	}

	/// <summary>
	/// The log file name comes from the active battle's ID, so BattleManager.ActiveInstance must
	/// still exist when this runs.
	/// </summary>
	public static void RecordingStop() {
		activeInstance.enabled = false;

		// Final recording update to end up on a tick.
		RecordingUpdate();

		ReplayManager.mode = ReplayManager.Idle;
		currentTick = 0;

		DebugLogger.AddLine("Recording stop");
		DebugLogger.Write("logs\\" + BattleManager.ActiveInstance.BattleID + "_battle.txt");
		DebugLogger.Clear();
	}

	/// <summary>
	/// Returns amount recorders for the next entity indices, or null in the wrong mode or for an
	/// amount of 0 or 65535. With entityCount 0 and empty lists, amount 3 wraps trackPool[0..2],
	/// returns them and leaves entityCount at 3, so RecordEvent then accepts indices 1 to 3.
	/// </summary>
	public static ReplayTrackRecorder[] AllocateTrackRecorders(ushort amount) {
		if (ReplayManager.mode != Recording) {
			Debug.LogWarning("Track recorders must not be allocated outside of record mode!");
			return null;
		}

		if (amount == 0 || amount == ushort.MaxValue) {
			Debug.LogWarning("Invalid amount of track recorders to allocate: " + amount);
			return null;
		}

		AllocateTracks(amount);

		ReplayTrackRecorder[] recorders = new ReplayTrackRecorder[amount];

		// Create more recorders and track by index, or restablish allRecorders graph.
		for (int arrayIndex = ReplayManager.entityCount, i = 0, loopCount = amount + ReplayManager.entityCount - ReplayManager.allRecorders.Count; i < loopCount; i++) {
			ReplayTrackRecorder newRecorder = new ReplayTrackRecorder(ReplayManager.trackPool[arrayIndex++], currentTick);
			ReplayManager.allRecorders.Add(newRecorder);
			ReplayManager.activeRecorders.Add(newRecorder);
		}

		// Assemble bulk list of recorders.
		for (ushort i = 0; i < amount; i++) {
			recorders[i] = ReplayManager.allRecorders[ReplayManager.entityCount++];
		}

		return recorders;
	}
	
	/// <summary>
	/// The recorder for 1-based entityIndex sits at entityIndex - 1; the identity check catches the
	/// list and the indices drifting apart.
	/// </summary>
	public static void RecordEvent(ushort entityIndex, byte eventType, ushort value) {
		if (ReplayManager.mode != Recording) {
			Debug.LogWarning("Replay events must not be recorded outside of record mode! Dropping event of type " + ReplayEventTypes.GetName(eventType) + ".");
			return;
		}

		if (entityIndex == 0 || entityIndex == ushort.MaxValue || entityIndex > ReplayManager.entityCount) {
			Debug.LogWarning("The entity index #" + entityIndex + " is invalid! Dropping event of type " + ReplayEventTypes.GetName(eventType) + ".");
			return;
		}

		ReplayTrackRecorder recorder = ReplayManager.allRecorders[entityIndex - 1];
		if (recorder.GetEntityIndex() != entityIndex) {
			Debug.LogWarning("The entity index #" + entityIndex + " does not match the recorder's #" + recorder.GetEntityIndex() + "! Dropping event of type " + ReplayEventTypes.GetName(eventType) + ".");
			return;
		}

		recorder.RecordEvent(eventType, value);
	}
#endregion

#region Playback
	/// <summary>
	/// Expected order after this: AllocateTrackPlayers for the entities, then
	/// DeserializeTracksFromBytes, which checks the recorded track count against the players
	/// allocated.
	/// </summary>
	public static void PlaybackStart() {
		DebugLogger.AddLine("Battle ID: " + BattleManager.ActiveInstance.BattleID);
		DebugLogger.AddLine("Playback start");

		ReplayManager.mode = ReplayManager.Playback;

		ReplayManager.allRecorders.Clear();
		ReplayManager.allPlayers.Clear();
		ReplayManager.activePlayers.Clear();

		ReplayManager.entityCount = 0;

		timeSinceLastTick = 0;
		currentTick = 0;

		activeInstance.enabled = true;
	}

	/// <summary>
	/// Called from PlaybackUpdate once no player is active and from each failed deserialization
	/// check; timeScale is restored since SetPlaybackSpeed may have changed it.
	/// </summary>
	public static void PlaybackStop() {
		activeInstance.enabled = false;

		ReplayManager.mode = ReplayManager.Idle;
		currentTick = 0;

		Time.timeScale = 1f;

		// Nobody listens once the replay is left with the travel button or has ended before.
		if (OnPlaybackStop != null) OnPlaybackStop();

		// Do not clear static pools in any case.

		DebugLogger.AddLine("Playback stop");
		DebugLogger.Write("logs\\" + BattleManager.ActiveInstance.BattleID + "_replay.txt");
		DebugLogger.Clear();
	}

	/// <summary>
	/// Same allocation scheme as AllocateTrackRecorders; players get no start tick and are started
	/// by DeserializeTracksFromBytes.
	/// </summary>
	public static ReplayTrackPlayer[] AllocateTrackPlayers(ushort amount) {
		if (ReplayManager.mode != Playback) {
			Debug.LogWarning("Track players must not be allocated outside of playback mode!");
			return null;
		}

		if (amount == 0 || amount == ushort.MaxValue) {
			Debug.LogWarning("Invalid amount of track players to allocate: " + amount);
			return null;
		}

		AllocateTracks(amount);

		ReplayTrackPlayer[] players = new ReplayTrackPlayer[amount];

		// Create more players, or track by index.
		for (int arrayIndex = ReplayManager.entityCount, i = 0, loopCount = amount + ReplayManager.entityCount - ReplayManager.allPlayers.Count; i < loopCount; i++) {
			ReplayTrackPlayer newPlayer = new ReplayTrackPlayer(ReplayManager.trackPool[arrayIndex++]);
			ReplayManager.allPlayers.Add(newPlayer);
			ReplayManager.activePlayers.Add(newPlayer);
		}

		// Assemble bulk list of players.
		for (ushort i = 0; i < amount; i++) {
			players[i] = ReplayManager.allPlayers[ReplayManager.entityCount++];
		}

		return players;
	}
#endregion

#region Playback controls
	/// <summary>
	/// Time.timeScale scales Time.deltaTime, which LateUpdate adds to the accumulator, so speed 2
	/// turns a 16 ms frame into 32 ms and ticks run twice as often.
	/// </summary>
	public static void SetPlaybackSpeed(float value) {
		if (value <= 0) {
			Debug.LogWarning("The repaly playback speed of " + value + " is invalid! Setting to default 1.");
			value = 1;
		}

		Time.timeScale = value;
	}
#endregion

#region Serialization
	/// <summary>
	/// Buffer size SerializeTracksToBytes needs: 4 header bytes plus, per entity, 4 track header
	/// bytes and 4 per event. Entities with 10 and 0 events need 4 + 44 + 4 = 52 bytes.
	/// </summary>
	public static int ComputeReplayEventDataSize() {
		int computedSize = ReplayManager.HeaderByteCount;

		ReplayTrack track;
		for (ushort i = 0; i < entityCount; i++) {
			track = trackPool[i];
			computedSize += track.ComputeSerializedSize();
		}

		return computedSize;
	}

	/*
	 * Serializaton Layout
	 *
	 * Version (2 bytes)
	 *
	 * Number of entities (2 bytes)
	 *
	 * Entity #
	 *		Index
	 *		(2 bytes)
	 *
	 *		Event Count
	 *		(2 bytes)
	 *
	 *		Event...
	 *			Value
	 *			(2 bytes)
	 *
	 *			Type
	 *			(1 byte)
	 *
	 *			Ticks To Wait
	 *			(1 byte)
	 */
	public static void SerializeTracksToBytes(ref byte[] bytes) {
		// bytes must be at least ComputeReplayEventDataSize long; tracks go out in pool order, and
		// each must carry entity index i + 1 for the reader to accept it.
		int byteIndex = 0;
		byte[] buffer;

		ushort version = 2;
		buffer = BitConverter.GetBytes(version);
		for (int i = 0; i < buffer.Length; i++) {
			bytes[byteIndex++] = buffer[i];
		}

		buffer = BitConverter.GetBytes(ReplayManager.entityCount);
		for (int i = 0; i < buffer.Length; i++) {
			bytes[byteIndex++] = buffer[i];
		}

		ReplayTrack track;
		for (ushort i = 0; i < ReplayManager.entityCount; i++) {
			track = trackPool[i];
			// A mismatch only logs; the track is still written with its own index.
			if (i != (track.EntityIndex - 1)) {
				Debug.LogWarning("Track #" + i + " has not been initialized properly!");
			}

			byteIndex = track.SerializeToBytes(ref bytes, byteIndex);
		}
	}

	/// <summary>
	/// Loads the first recordedTrackCount pooled tracks and starts their players, so players must
	/// already be allocated; each failure stops playback and returns early.
	/// </summary>
	public static void DeserializeTracksFromBytes(byte[] bytes) {
		Debug.Log("Replay byte count: " + bytes.Length);
		int byteIndex = 0;

		if (bytes.Length < ReplayManager.HeaderByteCount) {
			ReplayManager.PlaybackStop();

			DebugOutput.ActiveInstance.Enqueue("The replay byte count " + bytes.Length + " is invalid!");
			Debug.LogWarning("The replay byte count " + bytes.Length + " is invalid!");
			return;
		}

		ushort version = BitConverter.ToUInt16(bytes, byteIndex);
		byteIndex += 2;
		if (version < 2) {
			ReplayManager.PlaybackStop();

			DebugOutput.ActiveInstance.Enqueue("The replay header version " + version + " is invalid!");
			Debug.LogWarning("The replay header version " + version + " is invalid!");
			return;
		}

		ushort recordedTrackCount = BitConverter.ToUInt16(bytes, byteIndex);
		byteIndex += 2;
		if (recordedTrackCount == 0 || recordedTrackCount > trackPool.Count || recordedTrackCount > allPlayers.Count) {
			ReplayManager.PlaybackStop();

			DebugOutput.ActiveInstance.Enqueue("The replay track count " + recordedTrackCount + " is invalid!");
			Debug.LogWarning("The replay track count " + recordedTrackCount + " is invalid!");
			return;
		}

		ReplayTrack track;
		for (ushort i = 0; i < recordedTrackCount; i++) {
			track = trackPool[i];
			byteIndex = track.DeserializeFromBytes(ref bytes, byteIndex);
			// A negative index means the track already stopped playback and reported the error.
			if (byteIndex < 0) {
				return;
			}
		}

		// Set only once every track parsed, so a failed load leaves the allocated count in place.
		ReplayManager.entityCount = recordedTrackCount;
		for (ushort i = 0; i < recordedTrackCount; i++) {
			allPlayers[i].StartPlayback();
		}
	}
#endregion

	/* *********************
	 * Privates
	***********************/
	public static void Initialize() {
	}

	public static bool IsActive() {
		return ReplayManager.mode != ReplayManager.Idle;
	}

	/// <summary>
	/// Tick 40 gives 40 * 50 = 2000 ms, or 2.0 s; the ulong cast keeps the product from wrapping in
	/// 32 bits.
	/// </summary>
	public static float GetTime() {
		return ((float)(ReplayManager.currentTick * (ulong)ReplayManager.TickDuration)) * 0.001f;
	}

	/// <summary>
	/// Reuses pooled tracks past entityCount first. With 5 pooled, entityCount 3 and amount 4, two
	/// are available, so two tracks with indices 6 and 7 are added; the pre-increment keeps each
	/// index one above its pool position.
	/// </summary>
	private static void AllocateTracks(ushort amount) {
		int availableCount = ReplayManager.trackPool.Count - ReplayManager.entityCount;

		// Create more tracks, or re-use existing.
		if (amount <= availableCount) {
			return;
		}

		int allocateCount = amount - availableCount;

		ushort arrayIndex = (ushort)ReplayManager.trackPool.Count;
		while (allocateCount-- > 0) {
			ReplayTrack newTrack = new ReplayTrack(++arrayIndex);
			ReplayManager.trackPool.Add(newTrack);
		}
	}

	private void Awake() {
		activeInstance = this;
	}

	/// <summary>
	/// Adds frame time in whole milliseconds and runs one tick per full 50 ms, keeping the rest: a
	/// 120 ms frame runs two ticks (120, then 70) and leaves 20. If playback stops inside the loop,
	/// mode is Idle and later passes only drain the accumulator.
	/// </summary>
	private void LateUpdate() {
		if (ReplayManager.mode == ReplayManager.Idle) {
			return;
		}

		ReplayManager.timeSinceLastTick += (uint)(1000.0f * Time.deltaTime);

		// Use an accumulator to ensure same number of ticks each second, and run frame-independent.
		while (ReplayManager.timeSinceLastTick > ReplayManager.TickDuration) {
			switch (mode) {
			case ReplayManager.Recording:
				ReplayManager.RecordingUpdate();
				break;
			case ReplayManager.Playback:
				ReplayManager.PlaybackUpdate();
				break;
			case ReplayManager.Idle:
				break;
			// Returns without subtracting, so the accumulator keeps its value.
			default:
				Debug.LogError("Invalid replay manager mode change " + ReplayManager.mode + "!");
				return;
			}

			ReplayManager.timeSinceLastTick -= ReplayManager.TickDuration;
		}

		this.DebugTickCount = (int)currentTick;
	}

	private static void RecordingUpdate() {
		// If a track is inactive due to death or entity deactivation.
		for (int i = 0; i < ReplayManager.activeRecorders.Count; i++) {
			ReplayTrackRecorder recorder = ReplayManager.activeRecorders[i];
			if (recorder.IsInactive) {
				deactivationIndices.Add(i);
			}
		}

		// Removing from the highest index down keeps the lower stored indices valid; removing 2
		// before 5 would shift the wrong recorder onto 5.
		for (int i = ReplayManager.deactivationIndices.Count; i-- > 0; ) {
			ReplayManager.activeRecorders.RemoveAt(ReplayManager.deactivationIndices[i]);
		}
		ReplayManager.deactivationIndices.Clear();

		foreach (ReplayTrackRecorder recorder in ReplayManager.activeRecorders) {
			recorder.Tick();
		}

		ReplayManager.currentTick++;
	}

	public int DebugTickCount = 0;

	/// <summary>
	/// Same pruning as RecordingUpdate; the tick counter advances only while a player stays active.
	/// </summary>
	private static void PlaybackUpdate() {
		// Accumulate indices depending on playback inactive status.
		for (int i = 0; i < ReplayManager.activePlayers.Count; i++) {
			ReplayTrackPlayer player = ReplayManager.activePlayers[i];
			if (player.IsInactive) {
				ReplayManager.deactivationIndices.Add(i);
			}
		}

		// Deactivate inactive players.
		for (int i = ReplayManager.deactivationIndices.Count; i-- > 0; ) {
			ReplayManager.activePlayers.RemoveAt(ReplayManager.deactivationIndices[i]);
		}
		ReplayManager.deactivationIndices.Clear();

		// If all current players are inactive, consider the playback complete.
		if (ReplayManager.activePlayers.Count <= 0) {
			ReplayManager.PlaybackStop();
			return;
		}

		foreach (ReplayTrackPlayer player in ReplayManager.activePlayers) {
			player.Tick();
		}

		ReplayManager.currentTick++;
	}

	/// <summary>
	/// Hands out pooled batches in order, adding eight 64-event arrays once all are in use. Batches
	/// are not zeroed here; ClearEventBatches and the deserializer clear them.
	/// </summary>
	internal static ReplayEvent[] RequestEventBatch() {
		// Ensure we have enough batches.
		if (usedEvenBatchPoolCount >= eventBatchPool.Count) {
			int i = PoolIncrement;
			while (i-- > 0) {
				eventBatchPool.Add(new ReplayEvent[BatchSize]);
			}
		}

		ReplayEvent[] batch = eventBatchPool[usedEvenBatchPoolCount];
		usedEvenBatchPoolCount++;

		return batch;
	}

	/// <summary>
	/// Zeroes every pooled batch and marks all unused, so RequestEventBatch hands the same arrays
	/// out again from the start.
	/// </summary>
	private static void ClearEventBatches() {
		for (int i = 0; i < eventBatchPool.Count; i++) {
			if (eventBatchPool[i] == null) {
				Debug.LogWarning("Invalid replay event batch found! Fixing.");
				eventBatchPool[i] = new ReplayEvent[BatchSize];
			}
			else {
				Array.Clear(eventBatchPool[i], 0, BatchSize);
			}
		}

		ReplayManager.usedEvenBatchPoolCount = 0;
	}
}
