/*
 * Stores one entity's replay events in 64-event batches taken from ReplayManager's pool, addressed
 * by a flat event index split into batch number and offset. Events are appended with RecordEvent,
 * read back by index or scanned forward by the helpers, and a TimingGap event stands for a long
 * wait. The track serializes as its entity index and event count followed by the packed events,
 * and deserialization refuses data whose index differs from the track's own.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

class ReplayTrack {
	const int HeaderByteCount = 4;

	int eventCount;
	ushort entityIndex = ushort.MaxValue;
	List<ReplayEvent[]> eventBatches = new List<ReplayEvent[]>();

	internal ReplayTrack(ushort entityIndex) {
		this.entityIndex = entityIndex;
	}

	internal int EventCount {
		get { return this.eventCount; }
	}

	internal ushort EntityIndex {
		get { return this.entityIndex; }
	}

	/// <summary>
	/// Drops the current batch list and takes one new batch from the pool; the dropped arrays stay
	/// owned by the pool.
	/// </summary>
	internal void Initialize() {
		eventBatches.Clear();
		eventBatches.Add(ReplayManager.RequestEventBatch());

		eventCount = 0;
	}

	/// <summary>
	/// Counts the event at firstEventIndex plus the following events in its tick, those with no
	/// wait that are not TimingGap. With waits 3, 0, 0, 1 at indices 5 to 8, scanning from 5 stops
	/// at 8 and returns 3.
	/// </summary>
	internal int ScanTickEventCount(int firstEventIndex) {
		if (firstEventIndex >= eventCount) {
			return 0;
		}

		// Will be 0 if called on a tick event, since the checked events must belong to the tick, stopping immediately.
		int startEventIndex = firstEventIndex + 1;
		int batchIndex = startEventIndex % ReplayManager.BatchSize;
		int i = (startEventIndex - batchIndex) / ReplayManager.BatchSize;
		ReplayEvent[] batch = i < eventBatches.Count ? eventBatches[i] : null;

		for (; startEventIndex < eventCount; startEventIndex++) {
			if (batch[batchIndex].TicksToWait > 0 || batch[batchIndex].EventType == ReplayEventTypes.TimingGap) {
				break;
			}

			batchIndex++;
			if (batchIndex >= ReplayManager.BatchSize) {
				batchIndex = 0;
				i++;

				batch = i < eventBatches.Count ? eventBatches[i] : null;
			}
		}

		return startEventIndex - firstEventIndex;
	}

	/// <summary>
	/// Returns the next index after startEventIndex holding the given type, or startEventIndex
	/// itself when none is found or start is already the last event.
	/// </summary>
	internal int ScanNextEventIndexOfType(byte eventType, int startEventIndex) {
		if (startEventIndex >= eventCount - 1) {
			return startEventIndex;
		}

		int scanFromEventIndex = startEventIndex + 1;
		int batchIndex = scanFromEventIndex % ReplayManager.BatchSize;
		for (int i = (scanFromEventIndex - batchIndex) / ReplayManager.BatchSize; i < eventBatches.Count; i++) {
			ReplayEvent[] batch = eventBatches[i];
			for (; batchIndex < ReplayManager.BatchSize; batchIndex++) {
				if (batch[batchIndex].EventType == eventType) {
					return scanFromEventIndex;
				}

				scanFromEventIndex++;
			}

			batchIndex = 0;
		}

		return startEventIndex;
	}

	// If there is no event *different* than the skip event, the start event index will be returned.
	internal int ScanNextEventIndexSkippingType(byte eventType, int startEventIndex) {
		if (startEventIndex >= eventCount - 1) {
			return startEventIndex;
		}

		int scanFromEventIndex = startEventIndex + 1;
		int batchIndex = scanFromEventIndex % ReplayManager.BatchSize;
		for (int i = (scanFromEventIndex - batchIndex) / ReplayManager.BatchSize; i < eventBatches.Count; i++) {
			ReplayEvent[] batch = eventBatches[i];
			for (; batchIndex < ReplayManager.BatchSize; batchIndex++) {
				// The eventCount check keeps zeroed slots after the last event from counting as a
				// different type.
				if (scanFromEventIndex < eventCount && batch[batchIndex].EventType != eventType) {
					return scanFromEventIndex;
				}

				scanFromEventIndex++;
			}

			batchIndex = 0;
		}

		return startEventIndex;
	}

	/// <summary>
	/// Sums the waits of each event after the lower index through the higher one, the ticks needed
	/// to reach the later event. A TimingGap with wait n counts as n * 256 + 255, so waits 2 and a
	/// gap of 1 give 2 + 511 = 513.
	/// </summary>
	internal uint GetTicksBetween(int firstEventIndex, int secondEventIndex) {
		if (firstEventIndex == secondEventIndex) {
			return 0;
		}

		if (firstEventIndex > secondEventIndex) {
			int swapHolder = firstEventIndex;
			firstEventIndex = secondEventIndex;
			secondEventIndex = swapHolder;
		}

		uint summedTicks = 0;
		uint currentTicks;

		int scanFromEventIndex = firstEventIndex + 1;
		int batchIndex = scanFromEventIndex % ReplayManager.BatchSize;
		for (int i = (scanFromEventIndex - batchIndex) / ReplayManager.BatchSize; i < eventBatches.Count; i++) {
			ReplayEvent[] batch = eventBatches[i];
			for (; batchIndex < ReplayManager.BatchSize; batchIndex++) {
				ReplayEvent replayEvent = batch[batchIndex];
				currentTicks = replayEvent.TicksToWait;
				if (batch[batchIndex].EventType == ReplayEventTypes.TimingGap) {
					currentTicks *= byte.MaxValue + 1;
					currentTicks += byte.MaxValue;
				}

				summedTicks += currentTicks;

				if (scanFromEventIndex == secondEventIndex) {
					return summedTicks;
				}

				scanFromEventIndex++;
			}

			batchIndex = 0;
		}

		// Something has been seriously messed up!
		Debug.LogWarning("This should never happen!");
		return 0;
	}

	internal uint GetTicksToWaitAtIndex(int waitEventIndex) {
		int indexInBatch = waitEventIndex % ReplayManager.BatchSize;
		int batchIndex = (waitEventIndex - indexInBatch) / ReplayManager.BatchSize;

		ReplayEvent[] batch = eventBatches[batchIndex];
		return this.GetTicksToWait(ref batch[indexInBatch]);
	}

	/// <summary>
	/// Same TimingGap rule as GetTicksBetween; a gap byte of 0 still means 255 ticks.
	/// </summary>
	internal uint GetTicksToWait(ref ReplayEvent replayEvent) {
		uint ticksToWait = replayEvent.TicksToWait;
		if (replayEvent.EventType == ReplayEventTypes.TimingGap) {
			ticksToWait *= byte.MaxValue + 1;
			ticksToWait += byte.MaxValue;
		}
		return ticksToWait;
	}

	internal ReplayEvent PeekEvent(int peekEventIndex) {
		int indexInBatch = peekEventIndex % ReplayManager.BatchSize;
		int batchIndex = (peekEventIndex - indexInBatch) / ReplayManager.BatchSize;
		return eventBatches[batchIndex][indexInBatch];
	}

	/// <summary>
	/// Appends at index eventCount, requesting a batch once every slot is used: at 64 events with
	/// one batch, event 64 goes to batch 1, slot 0.
	/// </summary>
	internal void RecordEvent(byte eventType, byte ticksToWait, ushort value) {
		if (eventCount >= eventBatches.Count * ReplayManager.BatchSize) {
			this.eventBatches.Add(ReplayManager.RequestEventBatch());
		}

		int indexInBatch = eventCount % ReplayManager.BatchSize;
		int batchIndex = (eventCount - indexInBatch) / ReplayManager.BatchSize;
		ReplayEvent[] batch = eventBatches[batchIndex];

		batch[indexInBatch].Set(eventType, ticksToWait, value);

		eventCount++;
	}

	// Serialization
	internal int ComputeSerializedSize() {
		// Ten events take 4 + 40 = 44 bytes.
		return ReplayTrack.HeaderByteCount + ReplayEvent.ComputeSerializedTrackSize(this.eventCount);
	}

	internal int SerializeToBytes(ref byte[] bytes, int startByteIndex) {
		int byteIndex = startByteIndex;
		byte[] buffer;

		buffer = BitConverter.GetBytes(this.entityIndex);
		for (int i = 0; i < buffer.Length; i++) {
			bytes[byteIndex++] = buffer[i];
		}

		// Written as 16 bits to match the reader's ToUInt16.
		buffer = BitConverter.GetBytes((ushort)this.eventCount);
		for (int i = 0; i < buffer.Length; i++) {
			bytes[byteIndex++] = buffer[i];
		}

		return ReplayEvent.SerializeToBytes(this.eventCount, ref bytes, byteIndex, this.eventBatches);
	}

	/// <summary>
	/// Checks that a 4-byte header fits, that its entity index is this track's, and that all events
	/// fit, stopping playback and returning -1 on the first failure; 10 events need 40 bytes after
	/// the header.
	/// </summary>
	internal int DeserializeFromBytes(ref byte[] bytes, int startByteIndex) {
		int byteIndex = startByteIndex;

		if (byteIndex < 0 || bytes.Length - byteIndex < ReplayTrack.HeaderByteCount) {
			ReplayManager.PlaybackStop();

			DebugOutput.ActiveInstance.Enqueue("Replay track #" + this.entityIndex + "'s header is truncated!");
			Debug.LogError("Replay track #" + this.entityIndex + "'s header is truncated!");
			return -1;
		}

		ushort bytesEntityIndex = BitConverter.ToUInt16(bytes, byteIndex);
		byteIndex += 2;
		if (bytesEntityIndex != this.entityIndex) {
			ReplayManager.PlaybackStop();

			DebugOutput.ActiveInstance.Enqueue("Replay track #" + this.entityIndex + "'s deserialized entity index " + bytesEntityIndex + " is invalid!");
			Debug.LogError("Replay track #" + this.entityIndex + "'s deserialized entity index " + bytesEntityIndex + " is invalid!");
			return -1;
		}

		// Runs only after the index matched; a later count failure leaves the track empty.
		this.Initialize();

		int bytesEventCount = BitConverter.ToUInt16(bytes, byteIndex);
		byteIndex += 2;
		if (bytes.Length - byteIndex < ReplayEvent.ComputeSerializedTrackSize(bytesEventCount)) {
			ReplayManager.PlaybackStop();

			DebugOutput.ActiveInstance.Enqueue("Replay track #" + this.entityIndex + "'s event count " + bytesEventCount + " exceeds the available data!");
			Debug.LogError("Replay track #" + this.entityIndex + "'s event count " + bytesEventCount + " exceeds the available data!");
			return -1;
		}

		this.eventCount = bytesEventCount;
		// Zero events skip the batch loader and keep the single batch from Initialize.
		if (this.eventCount == 0) {
			return byteIndex;
		}

		return ReplayEvent.DeserializeFromBytes(this.eventCount, ref bytes, byteIndex, this.eventBatches);
	}
}
