/*
 * Plain data record of one building level's identity, cost, health, filter, resource and combat
 * values.
 */
using UnityEngine;
using SimpleJSON;

public class BuildingTemplate {
	public int ID, TypeID, Level, Size, ShopID, UnlockedByID;
	public int BuildResource, BuildDuration, BuildCost;
	public int Health;
	public bool CountsTowardsWin;
	public BuildingFilter Filter;
	public string Name, Description;
	
	// Resource data
	public int Slots;
	/// <summary>
	/// BuildingResourceTimer scales ResourceGenerationPerHour by Workers / Slots and caps stored
	/// resources at ResourceCapacity.
	/// </summary>
	public int ResourceType, ResourceCapacity, ResourceGenerationPerHour;
	
	// Combat data
	public int DamageType, DamageAmount, AttackInterval;
	public float AttackRangeMin, AttackRangeMax, AttackSplashRadius;
	public PriorityTarget Priority;
}
