/*
 * A plain data holder for one agent's settings (identity and level, training and upgrade costs,
 * health, movement, damage, attack timing and range, category filter and target priority), with a
 * static Copy that moves every field from one template into another existing instance.
 */
using UnityEngine;

public class AgentTemplate {
	public int ID;
		
	public int TypeID;
	
	public int Level;
	
	public int Size;
	
	public int ZombifiedID;
		
	public int BuildingTemplateID;
			
	public int TrainingResource;
	
	public int TrainingDuration;
		
	public int TrainingCost;
	
	public int UpgradeResource;
	
	public int UpgradeDuration;
	
	public int UpgradeCost;
	
	public int Health;
	
	public int MovementType;
	
	public float MovementSpeed;
	
	/// <summary>
	/// Category bits built from AgentFilter constants; as a reference field it stays null until
	/// assigned.
	/// </summary>
	public AgentFilter Filter;
	
	public string Name;
	
	public string Description;
	
	public int DamageType;
	
	public int DamageAmount;
	
	public int PriorityDamageMultiplier;
	
	public int AttackInterval;
	
	public float AttackRange;
	
	public float AttackSplashRadius;
	
	public PriorityTarget Priority;
	
	/// <summary>
	/// Assigns field by field, so destination keeps its own identity while sharing the source's
	/// Filter instance and strings; sharing Filter is harmless because an AgentFilter's mask is set
	/// only in its private constructor and With/Without return new objects. A null argument throws
	/// NullReferenceException, and a field added to the class is only copied once a line is added
	/// here.
	/// </summary>
	public static void Copy(AgentTemplate destination, AgentTemplate source) {
		destination.ID = source.ID;	
		destination.TypeID = source.TypeID;	
		destination.Level = source.Level;
		destination.Size = source.Size;
		destination.ZombifiedID = source.ZombifiedID;
		destination.BuildingTemplateID = source.BuildingTemplateID;
		destination.TrainingResource = source.TrainingResource;
		destination.TrainingDuration = source.TrainingDuration;	
		destination.TrainingCost = source.TrainingCost;
		destination.UpgradeResource = source.UpgradeResource;
		destination.UpgradeDuration = source.UpgradeDuration;	
		destination.UpgradeCost = source.UpgradeCost;
		destination.Health = source.Health;	
		destination.MovementType = source.MovementType;	
		destination.MovementSpeed = source.MovementSpeed;		
		destination.Filter = source.Filter;
		destination.Name = source.Name;
		destination.Description = source.Description;		
		destination.DamageType = source.DamageType;		
		destination.DamageAmount = source.DamageAmount;
		destination.PriorityDamageMultiplier = source.PriorityDamageMultiplier;
		destination.AttackInterval = source.AttackInterval;
		destination.AttackRange = source.AttackRange;
		destination.AttackSplashRadius = source.AttackSplashRadius;
		destination.Priority = source.Priority;
	}
}
