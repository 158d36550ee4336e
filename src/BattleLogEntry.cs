/*
 * Holds one battle record for the battle log: ids, outcome, player names and rewards are fixed by
 * the constructor, while loot and updated currency totals start at zero and are filled in
 * afterwards through SetLoot and SetUpdatedCurrencies. The age reported by SecondsAgo is not
 * frozen; it combines the age given at construction with the game time that has passed since. Only
 * IsProtected can be changed through a property; every other value is read-only once set.
 */
using UnityEngine;
using UnityBSONClient;

public class BattleLogEntry
{
	/// <summary>
	/// The attackerXP argument is stored as attackerExperience, and the current Time.time is
	/// captured in createTime so that SecondsAgo can keep growing while the entry sits in memory.
	/// </summary>
	public BattleLogEntry(int battleID, int snapshotID, int islandID, int islandOccupyingUserID, int defenderUserID, int attackerUserID, int winnerUserID, int winStatus, int averageDamage, long secondsAgo, string defenderName, string attackerName, int attackerSkulls, int attackerXP, bool isProtected)
	{
		this.battleID = battleID;
		this.snapshotID = snapshotID;
		this.islandID = islandID;
		this.islandOccupyingUserID = islandOccupyingUserID;
		this.defenderUserID = defenderUserID;
		this.attackerUserID = attackerUserID;
		this.winnerUserID = winnerUserID;
		this.winStatus = winStatus;
		this.averageDamage = averageDamage;
		this.attackerSkulls = attackerSkulls;
		this.attackerExperience = attackerXP;
		this.secondsAgo = secondsAgo;
		this.createTime = Time.time;
		this.defenderName = defenderName;
		this.attackerName = attackerName;
		this.isProtected = isProtected;
	}
	

	////////////////////////////////
	/// GETTERS / SETTERS
	////////////////////////////////

	public bool IsProtected { get { return isProtected; } set { isProtected = value; } }
	public int BattleID { get { return battleID; } }
	public int SnapshotID { get { return snapshotID; } }
	public int IslandID { get { return islandID; } }
	public int IslandOccupyingUserID { get { return islandOccupyingUserID; } }
	public int DefenderUserID { get { return defenderUserID; } }
	public int AttackerUserID { get { return attackerUserID; } }
	public int WinnerUserID { get { return winnerUserID; } }
	public int WinStatus { get { return winStatus; } }
	/// <summary>
	/// Returns the averageDamage value passed to the constructor, unchanged.
	/// </summary>
	public int AverageDamange { get { return averageDamage; } }
	public int AttackerSkulls { get { return attackerSkulls; } }
	public int AttackerExperience { get { return attackerExperience; } }
	/// <summary>
	/// Adds the whole seconds of game time elapsed since construction to the stored age, truncating
	/// the fraction. Example: secondsAgo 120, created at Time.time 10.0, read at 15.7, gives 120 +
	/// (long)5.7 = 125.
	/// </summary>
	public long SecondsAgo { get { return secondsAgo + (long)(Time.time - createTime); } }
	public string DefenderName { get { return defenderName; } }
	public string AttackerName { get { return attackerName; } }
	public int LootedJewelWorkers { get { return lootedJewelWorkers; } }
	public int LootedChickenWorkers { get { return lootedChickenWorkers; } }
	public int LootedGoldWorkers { get { return lootedGoldWorkers; } }
	/// <summary>
	/// Sum of the three worker counts. Example: 2 gold, 1 chicken and 3 jewel workers give 6.
	/// </summary>
	public int LootedWorkers { get { return lootedGoldWorkers + lootedChickenWorkers + lootedJewelWorkers; } }
	public int LootedJewels { get { return lootedJewels; } }
	public int LootedChicken { get { return lootedChicken; } }
	public int LootedGold { get { return lootedGold; } }
	public int LootedSkulls { get { return lootedSkulls; } }
	public int LootedExperience { get { return lootedExperience; } }
	public int UpdatedJewels { get { return updatedJewels; } }
	public int UpdatedChicken { get { return updatedChicken; } }
	public int UpdatedGold { get { return updatedGold; } }
	
	/// <summary>
	/// Overwrites every looted field at once, so a second call replaces the earlier values rather
	/// than adding to them.
	/// </summary>
	public void SetLoot(int jewelWorkers, int chickenWorkers, int goldWorkers, int jewels, int chicken, int gold, int skulls, int experience)
	{
		this.lootedJewelWorkers = jewelWorkers;
		this.lootedChickenWorkers = chickenWorkers;
		this.lootedGoldWorkers = goldWorkers;
		
		this.lootedJewels = jewels;
		this.lootedChicken = chicken;
		this.lootedGold = gold;
		this.lootedSkulls = skulls;
		this.lootedExperience = experience;
	}
	
	/// <summary>
	/// Stores the three currency totals as given; nothing in this class derives them from the loot
	/// values.
	/// </summary>
	public void SetUpdatedCurrencies(int jewels, int chicken, int gold)
	{
		this.updatedJewels = jewels;
		this.updatedChicken = chicken;
		this.updatedGold = gold;
	}
	
	private int battleID;
	private int snapshotID;
	private int islandID;

	private int islandOccupyingUserID;
	private int defenderUserID;
	private int attackerUserID;
	private int winnerUserID;
	private int winStatus;
	private int averageDamage;
	private int attackerSkulls;
	private int attackerExperience;

	private long secondsAgo;
	/// <summary>
	/// Time.time at construction, read only by SecondsAgo.
	/// </summary>
	private float createTime;

	private string defenderName;
	private string attackerName;
	
	private int lootedJewelWorkers;
	private int lootedChickenWorkers;
	private int lootedGoldWorkers;
	
	private int lootedJewels;
	private int lootedChicken;
	private int lootedGold;
	private int lootedSkulls;
	private int lootedExperience;
	
	private bool isProtected;
	
	private int updatedJewels;
	private int updatedChicken;
	private int updatedGold;
}
