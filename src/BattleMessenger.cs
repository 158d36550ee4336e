/*
 * Queues incoming battle log entries and shows them one at a time on a card that slides in from
 * the left. addMessage appends each entry to the queue and to BattleLogScreen. Update takes the
 * next entry only when no entry is current, no windows are open, and the game is outside battle
 * and replay modes. showMessage drops the player's own attacks at once; for any other entry it
 * colors and words the card by outcome and slides it in. Closing or tapping the card slides it
 * back out, and the tween's completion calls reactivate, which frees the slot for the next entry.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class BattleMessenger : MonoBehaviour 
{
    static BattleMessenger activeInstance = null;
    public static BattleMessenger ActiveInstance { get { return activeInstance; } }
    
    public GameObject tweener;
    public tk2dSlicedSprite cardBg;
    public tk2dUIItem msg;
    public tk2dUIItem closebutton;
    public tk2dTextMesh EventText;
    public tk2dTextMesh TimeText;
    
    
    /// <summary>
    /// Awake captures the placed position as the final position, takes a start position 1.1 units
    /// to its left, and parks the card there so it begins hidden.
    /// </summary>
    private Vector3 tweenFinalpos;
    private Vector3 tweenStartpos;

    private List<BattleLogEntry> messages;
    private BattleLogEntry currentEntry;
    /// <summary>
    /// onDisplay and currentEntry together keep Update from starting a second message while one is
    /// shown.
    /// </summary>
    private bool onDisplay;
    /// <summary>
    /// Computed in showMessage and passed on to the details window.
    /// </summary>
    private bool islandStolen;
    
    /// <summary>
    /// The state resets at once, while the hide tween still runs and calls reactivate again on
    /// completion.
    /// </summary>
    public void clearMessages()
    {
        hideMessage();
        onDisplay = false;
        messages.Clear();
        currentEntry = null;
    }
    
    void Awake () 
    {
        tweenFinalpos = tweener.transform.localPosition;
        tweenStartpos = new Vector3(tweenFinalpos.x-1.1f, tweenFinalpos.y, tweenFinalpos.z);
        tweener.transform.localPosition = tweenStartpos;

        activeInstance = this;
        
        messages = new List<BattleLogEntry>();
    }
    
    void OnEnable() 
    {
        // Handlers are added here and removed in OnDisable, so re-enabling does not stack
        // duplicate subscriptions.
        closebutton.OnClick += hideMessage;
        msg.OnClick += showDetails;
    }
    
    void OnDisable() 
    {
        closebutton.OnClick -= hideMessage;
        msg.OnClick -= showDetails;
    }
    
    void Update ()
    {
        if (currentEntry == null && !onDisplay && messages.Count > 0 &&
            WindowManager.numOpenWindows == 0 &&
            GameState.ActiveMode != (int)GameState.BATTLEMODE &&
            GameState.ActiveMode != (int)GameState.REPLAYMODE)
        {
            // The queue is first-in first-out: entries show in the order addMessage received them.
            currentEntry = messages[0];
            messages.RemoveAt(0);
            
            onDisplay = true;
            showMessage();
        }
    }
    
    void hideMessage()
    {       
        HOTween.To(tweener.transform, 0.5f,
                   new TweenParms().Prop("localPosition", tweenStartpos, false).Ease(EaseType.EaseInOutExpo).OnComplete(reactivate));
    }
    
    public void reactivate()
    {
        currentEntry = null;
        onDisplay = false;
    }
    
    void showMessage()
    {
        // The player's own attacks never show a card; reactivate frees the slot, so Update can
        // take the next entry on a later frame.
        if (currentEntry.AttackerUserID == GameState.PlayerState.UserID) 
        {
            reactivate();
            return;
        }
        
        // The island counts as stolen only when a real occupying user, one with an ID above zero,
        // is the attacker.
        islandStolen = (currentEntry.IslandOccupyingUserID > 0 && currentEntry.IslandOccupyingUserID == currentEntry.AttackerUserID);
        
        // An attacker win is a loss for this player, shown in red, or in the shielded color when
        // protected; a defended attack is shown in green.
        if (currentEntry.AttackerUserID == currentEntry.WinnerUserID) 
        {
            if (currentEntry.IsProtected) {
                cardBg.color = PrefabLibrary.ActiveInstance.ColorBgShielded;
            } else {
                cardBg.color = PrefabLibrary.ActiveInstance.ColorTextRed;
            }   
            if (islandStolen)    { EventText.text = LocalizationDB.GetStringForID(91); }
            else        { EventText.text = LocalizationDB.GetStringForID(93); }   
        }
        else 
        {
            cardBg.color = PrefabLibrary.ActiveInstance.ColorTextGreen;
            EventText.text = LocalizationDB.GetStringForID(92);
        }
        
        SoundHelper.playAgentSound(Camera.main.gameObject, 3, "die", false, false);

        // SecondsAgo is cast to int and turned into descriptive text that replaces the [TIME]
        // placeholder.
        TimeText.text = LocalizationDB.GetStringForID(95).Replace("[TIME]", MasterTimer.GetDescriptiveTimeString((int)currentEntry.SecondsAgo));

        cardBg.gameObject.SetActive(true);
        HOTween.To(tweener.transform, 0.5f,
                   new TweenParms().Prop("localPosition", tweenFinalpos, false).Ease(EaseType.EaseInOutExpo));
    }
 
    void showDetails()
    {
        hideMessage();
        // hideMessage only starts a tween, and reactivate nulls currentEntry when the tween
        // completes, so SetUp below still receives the shown entry.
        GameObject window = Instantiate(PrefabLibrary.ActiveInstance.BattleLogDetailsWindowPrefab) as GameObject;
        window.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
        // Copies the world position, which is kept through reparenting, into the local position,
        // so the window sits at the prefab's position relative to GuiParent.
        window.transform.localPosition = window.transform.position;

        BattleLogDetailScreen BDScreen = window.GetComponent<BattleLogDetailScreen>();
        BDScreen.SetUp(currentEntry, islandStolen);

    }
    
    public void addMessage(BattleLogEntry entry)
    {        
        // Every entry also goes to the log screen, including own attacks that showMessage later
        // drops.
        messages.Add(entry);
        BattleLogScreen.addEntry(entry);
        
        Debug.Log("~~~~~~~ oi " + messages.Count);
    }

}
