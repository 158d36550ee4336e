/*
 * Owns the single TCP connection to the server and its state machine. ConnectAsync starts a
 * connection whose completion handler, ConnectCallback, runs on a thread-pool thread and sets the
 * state to Connected. Process, called from CommandQueue.Execute, then reads BSON commands into
 * CommandQueue and writes the commands queued in the CmdManager. Initialize must run first,
 * because SendCommand and ConnectAsync need the CmdManager it creates. The state becomes
 * ConnectionLost on read, write or parse errors, when the socket reports it is disconnected, or
 * when no data has arrived for longer than the configured timeout plus 60 seconds.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Collections.Generic;
using SimpleBSON = Kernys.Bson.SimpleBSON;
using UnityEngine;
using BSONObject = Kernys.Bson.BSONObject;
using UnityBSONClient;

public static class NetworkConnection {
    /// <summary>
    /// Added to GameConfiguration.ConnectionTimeoutDuration; for example, a 30-second setting drops
    /// the connection after 90 seconds without incoming data.
    /// </summary>
    private const float ServerTimeoutThreshold = 60.0f;
    
    private enum State {
        Disconnected = 0,
        Connecting   = 1,
        Connected    = 2,
        ConnectionLost = 3
    };
	
    static TcpClient   tcpClient = null;
    static NetworkStream stream = null;
    static BinaryWriter writer = null;
    /// <summary>
    /// Result of BeginConnect. When it is set, ConnectAsync knows an earlier attempt exists whose
    /// client must be closed.
    /// </summary>
    static IAsyncResult asyncResult = null;

    static float lastServerContactTime = 0;
	static State state = State.Disconnected;

    static CmdManager serverCmdMgr = null;

    /// <summary>
    /// Closes an open connection and installs a fresh CmdManager, so commands queued in the old one
    /// are not sent.
    /// </summary>
    public static void Initialize() {
        if (tcpClient != null)
            Disconnect();

        if (serverCmdMgr != null)
        {
            serverCmdMgr = null;
        }

        lastServerContactTime = 0;

        state = State.Disconnected;
        serverCmdMgr = new CmdManager();
    }

    /// <summary>
    /// start connection to server. Is asynchronous operation.
    /// </summary>
    public static void ConnectAsync(string address, int port) {
        if (serverCmdMgr == null)
        {
            Debug.LogError("Trying to establish a network connection "
				+	       "without proper initialization!");
            return;
        }
        
        if (tcpClient != null && tcpClient.Connected)
        {
            Debug.LogWarning("Trying to open an already open socket! Ignoring.");
            return;
        }
        
		// An earlier attempt that did not end connected is closed before a new client replaces it.
		// Its ConnectCallback then sees a different tcpClient and is ignored.
		if (tcpClient != null && asyncResult != null)
        {
			try {
				tcpClient.Close();
			} catch(Exception ex) {
				string output = "Socket error while connecting to "
								+   tcpClient.Client.RemoteEndPoint + ": " + ex;
				Debug.LogWarning(output);
				DebugOutput.ActiveInstance.Enqueue(output);
            }
        }
		
        // Starts the timeout clock with the attempt, although Process only checks it once the
        // state is Connected.
        lastServerContactTime = Time.realtimeSinceStartup;
        state = State.Connecting;
		try {
			tcpClient = new TcpClient();
            Debug.Log("Connecting to " + address + ":" + port);
			asyncResult = tcpClient.BeginConnect(address, port,
												 new AsyncCallback(ConnectCallback), tcpClient);
    
		} catch(Exception ex) {
				string output="Socket error while connecting to " + address + ":"
							    + port + ": " + ex;
            Debug.LogWarning(output);
            DebugOutput.ActiveInstance.Enqueue(output);
            state = State.Disconnected;
        }
    }
	
	/// <summary>
    /// disconnect the client. Will also flush
	///				 all outgoing and incoming packets that are left in the queue.
    /// </summary>
    public static void Disconnect() {
        // Only an established connection is closed. Pending commands are dispatched first, then a
        // logout command is queued and written before the writer and socket are closed.
        if (state == State.Disconnected || tcpClient == null || !tcpClient.Connected)
        {
            Debug.LogWarning("Trying to close an already closed socket! Ignoring.");
            return;
        }
        
		CommandQueue.Execute();
        SendCommand(new ServerCmdLogout());
        WriteSocket();       
        
        writer.Close();
		tcpClient.Close();
        
        writer = null;
        stream = null;
        tcpClient = null;
        
        state = State.Disconnected;
        
        Debug.Log("Disconnected");
	}

    public static bool IsClosed() {
        CheckState();
        return state == State.Disconnected || state == State.ConnectionLost;
    }
    
    public static bool IsOpen() {
        CheckState();
        return state == State.Connected;
    }
    
    public static bool IsConnecting() {
        CheckState();
        return state == State.Connecting;
    }
    
    public static bool IsLost() {
        CheckState();
        return state == State.ConnectionLost;
    }
	
    public static void Process() {
        if (!IsOpen())
            return;

        ReadSocket();
        WriteSocket();

        // lastServerContactTime advances only when ReadSocket received data, so a silent server is
        // declared lost after the threshold even if writes succeed.
        float timeout = Time.realtimeSinceStartup - lastServerContactTime;
        if (timeout > (GameConfiguration.ConnectionTimeoutDuration + ServerTimeoutThreshold))
            state = State.ConnectionLost;
    }

    /// <summary>
    /// Commands are queued even when the connection is not open. They wait in the CmdManager until
    /// WriteSocket runs on an open connection.
    /// </summary>
    public static void SendCommand(IServerCmd cmd) {
        if (!IsOpen())
            Debug.LogWarning("The connection is not open, queuing commands.");
        
        if (serverCmdMgr == null) {
            Debug.LogWarning("There is no server command manager set! Ignoring.");
            return;
        }
        
        serverCmdMgr.addServerCmd(cmd);
    }
	    
    private static void ConnectCallback(IAsyncResult result) {
        TcpClient client = (TcpClient)result.AsyncState;
        // A callback from a replaced attempt only completes EndConnect, ignoring any error, and
        // leaves the current state alone.
        if (client != tcpClient) {
            try { client.EndConnect(result); } catch (Exception) { }
            return;
        }
        try {
            client.EndConnect(result);
            
            stream = client.GetStream();
            writer = new BinaryWriter(stream);
            state = State.Connected;

            Debug.Log("Connected to " + client.Client.RemoteEndPoint);
        } catch (Exception e) {
            string output = "Socket error while connecting: " + e;
            Debug.LogWarning(output);
            DebugOutput.ActiveInstance.Enqueue(output);
            if (client == tcpClient)
                state = State.Disconnected;
        }
    }
    
    /// <summary>
    /// Lets the Is* queries notice a socket that dropped without a read or write error.
    /// </summary>
    private static void CheckState() {
        if (state == State.Connected && (tcpClient == null || !tcpClient.Connected))
            state = State.ConnectionLost;
    }

    private static void ReadSocket() {
        if (stream == null)
            return;
        
        //Get commands from socket
        try {
            // Recorded before the loop so that the contact time is updated only if some data was
            // available. Each pass of the loop loads one BSONObject from the stream.
            bool didRead = stream.DataAvailable && stream.CanRead;
            while (stream.DataAvailable && stream.CanRead) {
                BSONObject cmdResponseBSONObj = SimpleBSON.Load(ByteStreamParser.parseStream(stream));
                IClientCmd cmd = null;

                // A decode failure marks the connection lost and returns at once, leaving the
                // remaining data unread and the contact time unchanged.
                try {
                    cmd = serverCmdMgr.decodeBSON(cmdResponseBSONObj);
                } catch (System.Exception e) {
                    state = State.ConnectionLost;
                    
                    string output = "Command parsing error while reading: " + e;
                    Debug.LogWarning(output);
                    
                    DebugOutput.ActiveInstance.Enqueue(output);
                    
                    return;
                }
            
                if (cmd != null) {
                    CommandQueue.PushToClient(cmd);                    
                } else {
                    Debug.LogError("ClientCmd not parsed!");
                }
            }
            
            if (didRead)
                lastServerContactTime = Time.realtimeSinceStartup;
            
        } catch (System.Exception e) {
            state = State.ConnectionLost;
            
            string output = "Socket error while reading: " + e;
            Debug.LogWarning(output);
        }
    }

    private static void WriteSocket() {        
        if (!IsOpen()) {
            Debug.LogWarning("The server has disconnected.");
            return;
        }
        
        // Encodes and writes each queued command. After a write error the loop stops and the state
        // becomes ConnectionLost.
        Queue<IServerCmd> commands = serverCmdMgr.getServerCmds();
        if (commands.Count <= 0)
            return;
        
        //Put commands on socket
        while (commands.Count > 0) {
            IServerCmd cmd = commands.Dequeue();
            BSONObject bsonCmdResponse = cmd.encode();
            byte[] responseToServer = SimpleBSON.Dump(bsonCmdResponse);
            
            try {
                writer.Write(responseToServer, 0, responseToServer.Length);
            } catch (System.Exception e) {
                string output = "Socket error while writing: " + e;
                Debug.LogWarning(output);
                
                state = State.ConnectionLost;
                break;
            }
        }

        if (!tcpClient.Connected)
            return;
        
        writer.Flush();
    }

}
