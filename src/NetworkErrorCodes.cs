/// <summary>
/// The error codes of server replies that all replies share; the others depend on the request.
/// </summary>
public static class NetworkErrorCodes
{
	/// <summary>
	/// The request succeeded.
	/// </summary>
	public const int ERROR_NO_ERROR = -1;
}
