/*
 * Fills one battle-log row: colour, outcome icon, skull icons, event text and time. It first
 * decides from the defender's side whether the attacker won, then overrides everything if the
 * player was the attacker. Clicking details opens a BattleLogDetailScreen with the same entry and
 * the computed island-stolen flag.
 */
using System;
using UnityEngine;

public class BattleLogCard : MonoBehaviour 
{
    public tk2dTextMesh EventText;
    public tk2dTextMesh TimeText;
    public tk2dUIItem detailsButton;
    public tk2dSlicedSprite cardBg;

    public tk2dSprite defeated;
    public tk2dSprite defended;
    public tk2dSprite attacksuccess;
    public tk2dSprite attackfail;
    public tk2dSprite skull1;
    public tk2dSprite skull2;
    public tk2dSprite skull3;

    public Color colorWon;
    public Color colorLost;
    public Color colorDebug;
    public Color colorProtected;

    private BattleLogEntry entry;
    private bool islandStolen;

    public void SetUp(BattleLogEntry entry)
    {
        this.entry = entry;
        // Only the four outcome icons are reset up front; each branch below sets the skull icons
        // itself.
        defeated.gameObject.SetActive(false);
        defended.gameObject.SetActive(false);
        attacksuccess.gameObject.SetActive(false);
        attackfail.gameObject.SetActive(false);

        // A stolen island needs a positive occupying user ID that matches the attacker; an ID of 0
        // never counts.
        islandStolen = (entry.IslandOccupyingUserID > 0 && entry.IslandOccupyingUserID == entry.AttackerUserID);

        if (entry.AttackerUserID == entry.WinnerUserID)
        {
            cardBg.color = colorLost;
        
            // WinStatus 2 shows skull1 and skull2 and hides skull3; 0 hides all three.
            skull1.gameObject.SetActive(entry.WinStatus > 0);
            skull2.gameObject.SetActive(entry.WinStatus > 1);
            skull3.gameObject.SetActive(entry.WinStatus > 2);
            defeated.gameObject.SetActive(true);

            if (islandStolen)
            {
                EventText.text = LocalizationDB.GetStringForID(91);
            }
            else
            {

                EventText.text = LocalizationDB.GetStringForID(93);
            }




        } else
        {
            defended.gameObject.SetActive(true);
            cardBg.color = colorWon;
            EventText.text = LocalizationDB.GetStringForID(92);

            skull1.gameObject.SetActive(true);
            skull2.gameObject.SetActive(true);
            skull3.gameObject.SetActive(true);
        }
                    // If we attacked this entry
        if (entry.AttackerUserID == GameState.PlayerState.UserID)
        {
            defeated.gameObject.SetActive(false);
            defended.gameObject.SetActive(false);
            attacksuccess.gameObject.SetActive(false);
            attackfail.gameObject.SetActive(false);
            
            skull1.gameObject.SetActive(entry.WinStatus > 0);
            skull2.gameObject.SetActive(entry.WinStatus > 1);
            skull3.gameObject.SetActive(entry.WinStatus > 2);
            if (entry.AttackerUserID != entry.WinnerUserID)
            {
                attackfail.gameObject.SetActive(true);
                cardBg.color = colorLost;
            }
            else
            {
                attacksuccess.gameObject.SetActive(true);
                cardBg.color = colorWon;
            }

            EventText.text = LocalizationDB.GetStringForID(296) + " " + entry.DefenderName;
        }
        else if (entry.IsProtected && entry.WinStatus>0)
        {
            cardBg.color = colorProtected;
        }


        // SecondsAgo is cast to int before formatting and put in place of [TIME] in the localized
        // string.
        TimeText.text = (LocalizationDB.GetStringForID(95)).Replace("[TIME]", MasterTimer.GetDescriptiveTimeString((int)entry.SecondsAgo));
        
    }
    private void OnEnable() 
    {
        detailsButton.OnClick += showDetails;
    }

    private void OnDisable()
    {
        detailsButton.OnClick -= showDetails;
    }

    private void showDetails()
    {
        Debug.Log("showDetails");
        // Each click creates a new detail window under GuiParent, placed at its spawn coordinates
        // in the same way as the other screens' Create methods.
        GameObject tmp = (Instantiate(PrefabLibrary.ActiveInstance.BattleLogDetailsWindowPrefab) as GameObject);
        tmp.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
        tmp.transform.localPosition = tmp.transform.position;

        BattleLogDetailScreen logDetailScreen = tmp.GetComponent<BattleLogDetailScreen>();
        // islandStolen is passed along so the detail view can offer revenge without computing the
        // flag again.
        logDetailScreen.SetUp(entry, islandStolen);

    }
}
