/*
 * Keeps the client's table of achievements. Initialize builds an Entry for each static record and
 * stores the description templates in SessionStrings. Fill applies saved statuses, and Activate
 * registers handlers so that later server status updates and loot-claim replies reach the same
 * UpdateAchievement routine. Each achievement has three stages, and each stage's loot moves from
 * locked to unlocked to claimed. UpdateAchievement turns the three loot states and a counter into
 * the current stage, a progress fraction and a display description. Initialize must run first,
 * because records with unknown IDs are logged and dropped.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityBSONClient;

public static class Achievements {
    /// <summary>
    /// Loot states stored in Entry.StageStates. The numeric order matters, because
    /// UpdateAchievement treats any value below CLAIMEDLOOT as a stage still in play.
    /// </summary>
    public const int UNDEFINEDLOOT = -1;
    public const int LOCKEDLOOT = 0;
    public const int UNLOCKEDLOOT = 1;
    public const int CLAIMEDLOOT = 2;
    
    /// <summary>
    /// Both collections hold the same Entry objects. The dictionary serves lookups by server ID,
    /// and the list keeps the input order for GetAchievements.
    /// </summary>
    private static Dictionary<int, Entry> achievementsByID = new Dictionary<int, Entry>();
    private static List<Entry> achievements = new List<Entry>();
    
    /// <summary>
    /// Stage is 1-based (1 to 3), while StageStates and StageLootJewels use indexes 0 to 2 for
    /// stages 1 to 3. StageMinValues has one more slot: index 0 is the starting value and index n
    /// is the value that completes stage n, so stage n spans StageMinValues[n-1] to
    /// StageMinValues[n].
    /// </summary>
    public class Entry {        
        public int ID;
        public int Stage;
        
        public int CurrentValue;
        public int MaxValue;
        public float Progress;
        
        public string Name;
        public string Description;
        
        public int[] StageStates = new int[3];        
        public int[] StageLootJewels = new int[3];        
        public int[] StageMinValues = new int[4];
        
        public Entry() {
        }
    }
    
    public static void Initialize(Collection<StaticAchievementDAO> achievementData) {
        achievementsByID.Clear();
        achievements.Clear();
        
        // The descriptions are sent to SessionStrings in one batch after the loop, under the key
        // "AchievementDescription" plus the ID, which is the key UpdateAchievement reads back.
        List<KeyValuePair<string, string>> descriptions = new List<KeyValuePair<string, string>>(achievementData.Count);
        
        Entry achievement;
        foreach (StaticAchievementDAO data in achievementData) {
            
            achievement = new Entry();
            
            achievement.ID = data.id;
            achievement.Name = data.name;
            
            // Because the states start as UNDEFINEDLOOT rather than LOCKEDLOOT, the first status
            // applied cannot count as a fresh unlock. UpdateAchievement only reports a change from
            // LOCKEDLOOT to UNLOCKEDLOOT.
            achievement.StageStates[0] = UNDEFINEDLOOT;
            achievement.StageStates[1] = UNDEFINEDLOOT;
            achievement.StageStates[2] = UNDEFINEDLOOT;
            
            // A missing loot record leaves that stage's jewel reward at 0 and only logs a warning.
            if (data.starLoot1 != null)
                achievement.StageLootJewels[0] = data.starLoot1.jewels;
            else
                Debug.LogWarning("The stage 1 loot for achievement \"" + achievement.Name + "\" with ID " + achievement.ID + " is undefined!");
            
            if (data.starLoot2 != null)
                achievement.StageLootJewels[1] = data.starLoot2.jewels;
            else
                Debug.LogWarning("The stage 2 loot for achievement \"" + achievement.Name + "\" with ID " + achievement.ID + " is undefined!");
            
            if (data.starLoot3 != null)
                achievement.StageLootJewels[2] = data.starLoot3.jewels;
            else
                Debug.LogWarning("The stage 3 loot for achievement \"" + achievement.Name + "\" with ID " + achievement.ID + " is undefined!");
            
            achievement.StageMinValues[0] = data.defaultValue;
            achievement.StageMinValues[1] = data.starValue1;
            achievement.StageMinValues[2] = data.starValue2;
            achievement.StageMinValues[3] = data.starValue3;
            
            descriptions.Add(new KeyValuePair<string, string>("AchievementDescription" + achievement.ID, data.desc));
            
            // IDs must be unique: Dictionary.Add throws on a repeated ID, which leaves the earlier
            // entries added and the description batch unsent.
            achievementsByID.Add(achievement.ID, achievement);
            achievements.Add(achievement);
        }
        
        SessionStrings.AddBatch(descriptions);
    }
    
    /// <summary>
    /// Applies saved status records to entries that Initialize has already built, and skips records
    /// with unknown IDs.
    /// </summary>
    public static void Fill(Collection<AchievementStatusDAO> statusData) {
        Entry achievement;
        foreach (AchievementStatusDAO data in statusData) {
            if (!achievementsByID.ContainsKey(data.achievementRef)) {
                Debug.LogWarning("Trying to fill-in data for unknown achievment with ID " + data.achievementRef + "! Ignoring.");
                continue;
            }
            
            achievement = achievementsByID[data.achievementRef];
            UpdateAchievement(achievement, data.currentValue, data.statusLoot1, data.statusLoot2, data.statusLoot3);
        }
    }
    
    /// <summary>
    /// Must be called before server status updates and loot-claim replies can reach this class.
    /// Commands of those types that arrive earlier are buffered by CommandProcessor and replayed
    /// when the callbacks are registered.
    /// </summary>
    public static void Activate() {       
        NetworkSetup();
    }
    
    /// <summary>
    /// Only sends the request, with the current Stage as the stage to claim. The jewels are
    /// credited when the server's reply reaches ClaimAchievementLootCallback.
    /// </summary>
    public static void ClaimLoot(Entry achievement) {
        CommandQueue.PushToServer(new ServerCmdAchievementLootGrab(achievement.ID, achievement.Stage));
    }
    
    /// <summary>
    /// Returns the live list rather than a copy, so callers see later updates.
    /// </summary>
    public static List<Entry> GetAchievements() {
        return achievements;
    }
    
    private static void UpdateAchievement(Entry achievement, int value, int lootStatus1, int lootStatus2, int lootStatus3) {
        if (!achievementsByID.ContainsValue(achievement)) {
            Debug.LogWarning("Trying to update unknown achievment with ID " + achievement.ID + "! Ignoring.");
            return;
        }
        
        int lastLootStatus1 = achievement.StageStates[0];
        int lastLootStatus2 = achievement.StageStates[1];
        int lastLootStatus3 = achievement.StageStates[2];
        
        // Compares the new loot states with the stored ones before they are overwritten. Only the
        // lowest stage that moved from LOCKEDLOOT to UNLOCKEDLOOT is reported; for example, stages
        // 1 and 2 unlocking together report 1.
        int unlockedLootStage = 0;
        if (lootStatus1 == UNLOCKEDLOOT && lastLootStatus1 == LOCKEDLOOT)
            unlockedLootStage = 1;
        else
        if (lootStatus2 == UNLOCKEDLOOT && lastLootStatus2 == LOCKEDLOOT)
            unlockedLootStage = 2;
        else
        if (lootStatus3 == UNLOCKEDLOOT && lastLootStatus3 == LOCKEDLOOT)
            unlockedLootStage = 3; 
        
        achievement.StageStates[0] = lootStatus1;
        achievement.StageStates[1] = lootStatus2;
        achievement.StageStates[2] = lootStatus3;      
                       
        // The current stage is the first whose loot is not yet claimed. For example, (CLAIMED,
        // UNLOCKED, LOCKED) gives Stage 2, and once the first two are claimed, Stage is 3 whatever
        // the third state is.
        if (lootStatus1 < CLAIMEDLOOT)
            achievement.Stage = 1;
        else
        if (lootStatus2 < CLAIMEDLOOT)
            achievement.Stage = 2;
        else
            achievement.Stage = 3;
        
        // Example with StageMinValues {0, 10, 50, 100} and states (CLAIMED, LOCKED, LOCKED): Stage
        // is 2 and achievedStage is 1. A value of 30 then gives MaxValue 50 and Progress (30 - 10)
        // / (50 - 10) = 0.5.
        if (achievement.StageStates[2] != CLAIMEDLOOT) {
            
            int achievedStage = achievement.Stage - 1;
            
            if (achievement.StageStates[achievedStage] == LOCKEDLOOT) {
                achievement.CurrentValue = value;
                
                int minValue = achievement.StageMinValues[achievedStage];

                achievement.MaxValue = achievement.StageMinValues[achievement.Stage];
                achievement.Progress = (achievement.CurrentValue - minValue) / (float)(achievement.MaxValue - minValue);
            } else {
                achievement.MaxValue = achievement.StageMinValues[achievement.Stage];
                achievement.CurrentValue = achievement.MaxValue;
                achievement.Progress = 1f;
                    
                IngameUi.SignalAchievementRewards();
            }
            
            // The template stored by Initialize has its [LEVEL] placeholder replaced with the
            // current stage's target value.
            achievement.Description = SessionStrings.Get("AchievementDescription" + achievement.ID).Replace("[LEVEL]", achievement.MaxValue.ToString());
            
        } else {
            // All three stages are claimed, so the bar is pinned to the final threshold and fixed
            // localized text replaces the description.
            achievement.MaxValue = achievement.StageMinValues[3];
            achievement.CurrentValue = achievement.MaxValue;
            achievement.Progress = 1f;
            
            achievement.Description = LocalizationDB.GetStringForID(40);
        }
        
        if (unlockedLootStage > 0)
            SignalNewLootUnlock(achievement, unlockedLootStage);
    }   
    
    /// <summary>
    /// Shows localized string 103 with the name, the Stage and Progress as a rounded percentage;
    /// for example, Progress 0.456 gives 46.
    /// </summary>
    private static void DisplayAchievement(Entry achievement) {        
        OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(103).Replace("[TITLE]", achievement.Name).Replace("[LEVEL]", achievement.Stage.ToString()).Replace("[PERCENT]", Mathf.RoundToInt(achievement.Progress * 100).ToString()), OnscreenMessages.ActiveInstance.defaultColor, false);
    }
    
    /// <summary>
    /// Plays the collect sound and shows localized string 102 in the jewel color, naming the newly
    /// unlocked stage.
    /// </summary>
    private static void SignalNewLootUnlock(Entry achievement, int unlockedLootStage) {
        SoundHelper.play3DSound("1_collect_resource", Vector3.zero, null, null, false, 1f);
        OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(102).Replace("[TITLE]", achievement.Name).Replace("[LEVEL]", unlockedLootStage.ToString()), OnscreenMessages.ActiveInstance.jewelColor, false);
    }
    
    private static void NetworkSetup() {
        CommandProcessor.RegisterCallback(typeof(ClientCmdAchievementStatusUpdate), AchievementUpdateCallback, null);
        CommandProcessor.RegisterCallback(typeof(ClientCmdAchievementLootGrabResp), ClaimAchievementLootCallback, null);
    }

    private static void AchievementUpdateCallback(IClientCmd command, Object parameter) {
        AchievementStatusDAO status = ((ClientCmdAchievementStatusUpdate)command).status;
        
        if (!achievementsByID.ContainsKey(status.achievementRef)) {
            Debug.LogWarning("Trying to accredit loot for unknown achievment with ID " + status.achievementRef + "! Ignoring.");
            return;
        }        
        
        Entry achievement = achievementsByID[status.achievementRef];
        UpdateAchievement(achievement, status.currentValue, status.statusLoot1, status.statusLoot2, status.statusLoot3);
    }
    
    private static void ClaimAchievementLootCallback(IClientCmd command, Object parameter) {
        AchievementStatusDAO status = ((ClientCmdAchievementLootGrabResp)command).status;
        
        if (status == null) {            
            Debug.LogWarning("Trying to accredit loot for invalid achievment! Ignoring.");
            return;
        }                
        
        if (!achievementsByID.ContainsKey(status.achievementRef)) {
            Debug.LogWarning("Trying to accredit loot for unknown achievment with ID " + status.achievementRef + "! Ignoring.");
            return;
        }        
        
        Entry achievement = achievementsByID[status.achievementRef];
        
        // This must run before UpdateAchievement, because it compares the reply with the stored
        // states. The first stage that went from UNLOCKEDLOOT to CLAIMEDLOOT selects the jewel
        // reward to credit, and -1 means no such stage was found.
        int claimedJewelsForStage = -1;
        
        if (status.statusLoot1 == CLAIMEDLOOT && achievement.StageStates[0] == UNLOCKEDLOOT)
            claimedJewelsForStage = 0;
        else
        if (status.statusLoot2 == CLAIMEDLOOT && achievement.StageStates[1] == UNLOCKEDLOOT)
            claimedJewelsForStage = 1;
        else
        if (status.statusLoot3 == CLAIMEDLOOT && achievement.StageStates[2] == UNLOCKEDLOOT)
            claimedJewelsForStage = 2;
        
        // Jewels are added on the client from the reward amount loaded at Initialize, and then the
        // UI values are refreshed.
        if (claimedJewelsForStage >= 0 && claimedJewelsForStage < achievement.StageLootJewels.Length) {
            GameState.PlayerState.Jewels += achievement.StageLootJewels[claimedJewelsForStage];
            IngameUi.ActiveInstance.UpdateValues();
            SoundHelper.play3DSound("1_collect_resource", Vector3.zero, null, null, false, 1.5f);
        } else
            Debug.LogError("The loot for the achievment \"" + achievement.Name + "\" with ID " + achievement.ID + " could not be accredited! Please restart the game.");
        
        // The stored states are overwritten only here, after the claimed stage has been found. The
        // achievements screen is then rebuilt if it is open.
        UpdateAchievement(achievement, status.currentValue, status.statusLoot1, status.statusLoot2, status.statusLoot3);
        
        if (AchievementsScreen.ActiveInstance != null)
            AchievementsScreen.ActiveInstance.SetUpAchievements();        
        
        DisplayAchievement(achievement);
    }
}
