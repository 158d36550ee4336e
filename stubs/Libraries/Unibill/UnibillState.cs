// Stands in for Unibill's UnibillState (the outcome of setting up the biller).
/// <summary>
/// How setting up the biller went.
/// </summary>
public enum UnibillState
{
	SUCCESS
}
