/*
 * A card on the agent upgrade screen that shows an upgrade's portrait and the level it upgrades
 * from. Clicking it passes the upgrade, next-level template, portrait and lock state to the
 * screen's detail view. The info button opens the stats window for the next-level template.
 */
using UnityEngine;

public class AgentUpgradeCard : MonoBehaviour 
{

    public tk2dSprite IconSprite;
    public tk2dSlicedSprite CardSprite;
    public tk2dUIItem AgentButton;
    public tk2dUIItem InfoButton;
    public tk2dTextMesh levelDisplay;

    public Color LockedPortraitColor = Color.grey;
    public Color LockedCardColor = Color.grey;

    AgentUpgrade upgrade;
    AgentTemplate nextLevelTemplate;
    GameObject portrait;
    UpgradeAgentsScreen upgradeScreen;
    bool locked;

    void OnEnable()
    {
        AgentButton.OnClick += OnAgentBtnClicked;
        InfoButton.OnClick += OnInfoBtnClicked;
    }

    void OnDisable()
    {
        AgentButton.OnClick -= OnAgentBtnClicked;
        InfoButton.OnClick -= OnInfoBtnClicked;
    }

    public void SetUp(AgentUpgrade upgrade, AgentTemplate nextLevelTemplate, GameObject portrait, bool locked, UpgradeAgentsScreen upgradeScreen)
    {
        this.upgrade = upgrade;
        this.nextLevelTemplate = nextLevelTemplate;
        this.portrait = portrait;
        this.upgradeScreen = upgradeScreen;

        // The template is for the next level, so one less is shown. For example, a next level of 3
        // displays 2 after localized text 2.
        levelDisplay.text = LocalizationDB.GetStringForID(2) + " " + (nextLevelTemplate.Level - 1);
        SpriteHelper.SetSpriteFrom(IconSprite, portrait, "BuildingSprite");

        this.locked = locked;
        if(locked)
        {
            IconSprite.color = LockedPortraitColor;
            CardSprite.color = LockedCardColor;
        }
    }

    /// <summary>
    /// Locked cards still forward the click; the lock flag is passed to the screen instead of
    /// stopping the click here.
    /// </summary>
    void OnAgentBtnClicked() 
    {
        UnityEngine.Debug.Log("upgrading : " + nextLevelTemplate.Name + " " + nextLevelTemplate.Level);
        upgradeScreen.UpdateAgentInfos(upgrade, nextLevelTemplate, portrait, locked);
    }

    void OnInfoBtnClicked()
    {
        GameObject infoScreen = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.InfoAgentWindowPrefab);
        InfoScreenAgent script = infoScreen.GetComponent<InfoScreenAgent>();

        script.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
        // Reapplies the spawned world position as the local offset under the GUI parent.
        script.transform.localPosition = script.transform.position;

        // this is the difference between here and Agent card - send the nextLevel template to the Infoscreen so the 
        // players can see the stats that they are working towards.
        script.SetUpWindow(nextLevelTemplate);
    }
}
