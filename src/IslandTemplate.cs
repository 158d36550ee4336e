/*
 * Plain data fields for an island: ring, resource type, capacity and hourly generation.
 */
using UnityEngine;

public class IslandTemplate
{
	public int InstanceID;
	public int Ring;
	public int ResourceType;
	public int ResourceCapacity;
	public int ResourceGenerationPerHour;
}
