/*
 * Checks the wire path end to end: CmdManager queues server commands, their encoded BSON is dumped
 * to bytes, ByteStreamParser reads one length-framed document at a time back from a stream that
 * yields at most three bytes per Read, and decodeBSON turns a reply into a typed client command.
 * The two other tests check that the static CommandProcessor buffers commands until a callback for
 * their type exists, and that a paused CommandQueue still dispatches keep-alives. Those tests call
 * Initialize first and end by calling CommandProcessor.Initialize again.
 */
using System;
using System.IO;
using Kernys.Bson;
using UnityBSONClient;
using Xunit;

/// <summary>
/// The way NetworkConnection moves commands: encode, dump, framed read, load, decode; and the rules
/// of CommandProcessor and CommandQueue that every reply relies on.
/// </summary>
[Collection("Engine")]
public class ProtocolTests
{
	/// <summary>A stream that hands its bytes over a few at a time, as a socket may.</summary>
	private class TrickleStream : MemoryStream
	{
		public TrickleStream(byte[] data) : base(data) { }
		/// <summary>
		/// Caps every read at three bytes, so a parser must loop over short reads: a four-byte
		/// length prefix arrives as 3 then 1.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			return base.Read(buffer, offset, Math.Min(count, 3));
		}
	}

	[Fact]
	public void CommandGoesOutAndReplyComesBack()
	{
		CmdManager manager = new CmdManager();
		manager.addServerCmd(new ServerCmdBuildingMove(42, 17));
		manager.addServerCmd(new ServerCmdBuildingMove(43, 18));
		// Dequeued in the order added, so first carries building 42 and second carries building
		// 43.
		IServerCmd first = manager.getServerCmds().Dequeue();
		IServerCmd second = manager.getServerCmds().Dequeue();
		byte[] request = SimpleBSON.Dump(first.encode());
		byte[] next = SimpleBSON.Dump(second.encode());

		// Both documents share one stream, so parseStream must stop at the first document's
		// declared length and leave the second whole for the next call.
		MemoryStream both = new MemoryStream();
		both.Write(request, 0, request.Length);
		both.Write(next, 0, next.Length);
		TrickleStream wire = new TrickleStream(both.ToArray());
		BSONObject sent = SimpleBSON.Load(ByteStreamParser.parseStream(wire));
		Assert.Equal("ServerCmdBuildingMove", sent["meta"].stringValue);
		Assert.Equal(42, sent["userBuildingId"].int32Value);
		Assert.Equal(17, sent["position"].int32Value);
		BSONObject sentNext = SimpleBSON.Load(ByteStreamParser.parseStream(wire));
		// Each queued command gets its own id, which is what lets a reply be matched to its
		// request.
		Assert.NotEqual(sent["id"].int32Value, sentNext["id"].int32Value);

		BSONObject reply = new BSONObject();
		// The reply echoes the request's id; the assertion on move.id checks that decoding keeps
		// it.
		reply["id"] = sent["id"].int32Value;
		reply["meta"] = "ClientCmdBuildingMoveResp";
		BSONObject building = new BSONObject();
		building["id"] = 42;
		building["position"] = 17;
		reply["building"] = building;
		byte[] replyBytes = SimpleBSON.Dump(reply);
		IClientCmd decoded = manager.decodeBSON(SimpleBSON.Load(ByteStreamParser.parseStream(new TrickleStream(replyBytes))));
		ClientCmdBuildingMoveResp move = Assert.IsType<ClientCmdBuildingMoveResp>(decoded);
		Assert.Equal(sent["id"].int32Value, move.id);
		Assert.Equal(17, move.building.position);
	}

	[Fact]
	public void ProcessorBuffersUntilTheFirstCallbackAndSkipsDeregisteredOnes()
	{
		CommandProcessor.Initialize();
		int calls = 0;
		CommandProcessor.CommandCallback callback = (cmd, p) => calls++;
		// No callback is registered yet, so both commands are held rather than dropped.
		CommandProcessor.Process(new ClientCmdLogoutUrl());
		CommandProcessor.Process(new ClientCmdLogoutUrl());
		Assert.Equal(0, calls);
		// Registering replays the two held commands at once, which takes calls from 0 to 2.
		CommandProcessor.RegisterCallback(typeof(ClientCmdLogoutUrl), callback, null);
		Assert.Equal(2, calls);
		CommandProcessor.Process(new ClientCmdLogoutUrl());
		Assert.Equal(3, calls);
		// Neither the command after deregistration nor the one after Cleanup reaches the callback,
		// so the count stays at 3.
		CommandProcessor.DeregisterCallback(typeof(ClientCmdLogoutUrl), callback);
		CommandProcessor.Process(new ClientCmdLogoutUrl());
		CommandProcessor.Cleanup();
		CommandProcessor.Process(new ClientCmdLogoutUrl());
		Assert.Equal(3, calls);
		CommandProcessor.Initialize();
	}

	[Fact]
	public void QueueAnswersKeepAlivesWhilePausedAndHoldsTheRest()
	{
		NetworkConnection.Initialize();
		CommandQueue.Initialize();
		CommandProcessor.Initialize();
		int keepAlives = 0, others = 0;
		CommandProcessor.RegisterCallback(typeof(ClientCmdKeepAlive), (cmd, p) => keepAlives++, null);
		CommandProcessor.RegisterCallback(typeof(ClientCmdLogoutUrl), (cmd, p) => others++, null);
		// While paused, Execute still hands the keep-alive to its callback but holds the logout
		// command until Resume.
		CommandQueue.Pause();
		CommandQueue.PushToClient(new ClientCmdKeepAlive());
		CommandQueue.PushToClient(new ClientCmdLogoutUrl());
		CommandQueue.Execute();
		Assert.Equal(1, keepAlives);
		Assert.Equal(0, others);
		CommandQueue.Resume();
		CommandQueue.Execute();
		Assert.Equal(1, others);
		CommandProcessor.Initialize();
	}
}
