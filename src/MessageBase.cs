/// <summary>
/// Constructing a message sends it at once through Messenger to the GameObjects registered for its
/// listener type, before any subclass constructor body runs; receivers get "_" plus the type name
/// minus its first seven characters.
/// </summary>
public class MessageBase
{
    public MessageBase(string type)
    {
        listenerType = type;
        functionName = "_" + this.GetType().ToString().Substring(7) ;
        Messenger.Instance.Send(this);
    }
    private string listenerType;
    private string functionName;

    public string ListenerType
    {
        get
        {
            return listenerType;
        }
    }


    public string FunctionName
    {
        get
        {
            return functionName;
        }
    }
}
