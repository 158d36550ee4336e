/*
 * Buffers commands from the server and dispatches them once per Execute. The network is polled
 * first, and keep-alive commands are handled at once. All other commands move to a second queue
 * that is drained only while not paused, so Pause holds game commands without holding back
 * keep-alive replies.
 */
using System.Collections.Generic;
using UnityBSONClient;

public static class CommandQueue {
    private static Queue<IClientCmd> queueFromServer = new Queue<IClientCmd>(1);
    private static Queue<IClientCmd> queueToClient = new Queue<IClientCmd>(1);
    
    private static bool paused = false;
    
    public static void Initialize() {
        queueFromServer.Clear();
        queueToClient.Clear();
    }
    
    public static void PushToClient(IClientCmd cmd) {
        queueFromServer.Enqueue(cmd);
    }
    
    public static void PushToServer(IServerCmd command) {
        NetworkConnection.SendCommand(command);
    }
    
    public static void Execute() {
        NetworkConnection.Process();

        while (queueFromServer.Count > 0) {
            IClientCmd command = queueFromServer.Dequeue();
            
            if (command.GetType() == typeof(ClientCmdKeepAlive))
                CommandProcessor.Process(command);
            else
                queueToClient.Enqueue(command);
        }
        
        // Deregistrations made by callbacks during this pass take effect in the Cleanup that
        // follows.
        while (!paused && queueToClient.Count > 0)
            CommandProcessor.Process(queueToClient.Dequeue());
        
        CommandProcessor.Cleanup();
    }
    
    public static void Pause() {
        paused = true;
    }
    
    public static void Resume() {
        paused = false;
    }
}
