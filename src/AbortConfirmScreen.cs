/*
 * Shows a confirmation popup for cancelling one of three things: a building construction or
 * upgrade, an agent training, or an agent upgrade. After instantiating, the caller calls exactly
 * one SetUp method. That method stores its target, sets the refund currency, computes the refund
 * as half the relevant cost rounded down, fills the texts and pops the window. SetupResourceInfo
 * then shows the refund and warns when free storage cannot hold all of it. Confirm passes the
 * stored target to the matching BuildModeUI cancel method, while exit only closes; both destroy
 * the window.
 */
using System;
using UnityEngine;

public class AbortConfirmScreen : MonoBehaviour
{

    public tk2dTextMesh titleText;
    public tk2dTextMesh descText;
    public tk2dSprite iconSprite;

    public tk2dSprite agentSprite;

    public tk2dUIItem exitBtn;
    public tk2dUIItem confirmButton;

    public tk2dTextMesh btnConfirmDescText;

    public tk2dUIItem backGround;

    public tk2dSprite curr1Icon;
    public tk2dSprite curr2Icon;
    public tk2dSprite curr3Icon;

    public tk2dTextMesh amountTextMesh;

    public tk2dTextMesh StorageFullTextMesh;

    /// <summary>
    /// Only the target set by the SetUp call that was used is non-null, and confirm checks them in
    /// the order building, agent, upgrade.
    /// </summary>
    BuildingState targetBuildingState;
    AgentState targetAgentState;
    AgentUpgrade targetAgentUpgrade;

    /// <summary>
    /// Written by each SetUp method before SetupResourceInfo reads it, so that order must be kept.
    /// </summary>
    int currencyID;
    int refundAmount;
   

    private void OnEnable() {
        confirmButton.OnClick += OnConfirmBtnClicked;
        exitBtn.OnClick += OnExitBtnClicked;
        backGround.OnClick += OnExitBtnClicked;
        WindowManager.openWin(gameObject, false);
    }

    private void OnDisable() {
        confirmButton.OnClick -= OnConfirmBtnClicked;
        exitBtn.OnClick -= OnExitBtnClicked;
        backGround.OnClick -= OnExitBtnClicked;
    }

    /// <summary>
    /// The refund is half the template's build cost, floored; for example, a cost of 75 gives 37.5,
    /// which becomes 37. The title's action word depends on whether the building is under
    /// construction or not.
    /// </summary>
    public void SetUpBuildingWindow(BuildingState state, tk2dSprite sprite) {
        targetBuildingState = state;
        agentSprite.gameObject.SetActive(false);

        currencyID = state.Template.BuildResource;

        float tmp = 0.5f * state.Template.BuildCost;
        refundAmount = Mathf.FloorToInt(tmp);

        // While upgrading, the value computed just above is replaced by half of the next-level
        // template's build cost.
        if (state.Status == (byte)BuildingStatus.UPGRADING) {
            BuildingTemplate upgradetemplate = TemplateDB.GetNextLevelBuildingTemplate(state.Template);
            tmp = 0.5f * upgradetemplate.BuildCost;
            refundAmount = Mathf.FloorToInt(tmp);
        }

        SetupResourceInfo();

        String title = LocalizationDB.GetStringForID(35);
        if (state.Status == (byte)BuildingStatus.CONSTRUCTION) {
            title = title.Replace("[ACTION]", LocalizationDB.GetStringForID(37));
        } else {
            title = title.Replace("[ACTION]", LocalizationDB.GetStringForID(36));
        }

        titleText.text = title;
        btnConfirmDescText.text = LocalizationDB.GetStringForID(33);
        descText.text = LocalizationDB.GetStringForID(38);

        // The icon copies the collection and current sprite name of the sprite passed in.
        iconSprite.SetSprite(sprite.Collection, sprite.GetCurrentSpriteDef().name);

        PopWindow();
    }

    /// <summary>
    /// The pop animation plays only when a WindowPopper component is on the same object.
    /// </summary>
    private void PopWindow() {
        WindowPopper wp = gameObject.GetComponent<WindowPopper>();
        if (wp != null) {
            wp.PopWindow(gameObject);
        }
    }

    /// <summary>
    /// Hides the building icon and shows an agent portrait, found by the template's type ID and
    /// level in its "RenderedAgent" sprite. The refund is half the training cost, floored.
    /// </summary>
    public void SetUpAgentTrainingWindow(AgentState state, tk2dSprite sprite) {
        targetAgentState = state;
        iconSprite.gameObject.SetActive(false);

        String title = LocalizationDB.GetStringForID(35);
        title = title.Replace("[ACTION]", LocalizationDB.GetStringForID(97));

        titleText.text = title;
        btnConfirmDescText.text = LocalizationDB.GetStringForID(33);
        descText.text = LocalizationDB.GetStringForID(38);

        GameObject agentPortraitPrefab = PrefabDB.ActiveInstance.GetAgentPortraitPrefab(state.Template.TypeID, state.Template.Level);
       
        tk2dSprite portraitSprite = SpriteHelper.GetSpriteFrom(agentPortraitPrefab, "RenderedAgent");
        agentSprite.SetSprite(portraitSprite.Collection, portraitSprite.GetCurrentSpriteDef().name);

        currencyID = state.Template.TrainingResource;

        float tmp = 0.5f * state.Template.TrainingCost;
        refundAmount = Mathf.FloorToInt(tmp);

        SetupResourceInfo();

        PopWindow();
    }


    public void SetUpAgentUpgradeWindow(AgentUpgrade upgrade, tk2dSprite sprite) {
        targetAgentUpgrade = upgrade;
        iconSprite.gameObject.SetActive(false);

        String title = LocalizationDB.GetStringForID(35);
        title = title.Replace("[ACTION]", LocalizationDB.GetStringForID(36));

        titleText.text = title;

        // The currency and the refund both come from the next-level agent template's upgrade
        // values, not from the current template.
        AgentTemplate nextLevelTemplate = TemplateDB.GetNextLevelAgentTemplate(upgrade.Template);

        currencyID = nextLevelTemplate.UpgradeResource;

        float tmp = 0.5f * nextLevelTemplate.UpgradeCost;
        refundAmount = Mathf.FloorToInt(tmp);

        SetupResourceInfo();


        btnConfirmDescText.text = LocalizationDB.GetStringForID(33);
        descText.text = LocalizationDB.GetStringForID(38);
        agentSprite.SetSprite(sprite.Collection, sprite.GetCurrentSpriteDef().name);

        PopWindow();
    }

    /// <summary>
    /// Fill the currency and refund amount info. Show if the storage capacity is full 
    /// </summary>
    private void SetupResourceInfo() {
        // Free space is capacity minus current amount. The amount text always shows the full
        // refund. For example, with capacity 1000, amount 950 and refund 120, free space is 50;
        // since 50 is less than 120, the storage-full text appears with 50.
        int maxStorageAmount = GameState.PlayerState.ComputeResourceStorageCapacity(currencyID);
        int currentCurrency = GameState.PlayerState.ComputeResourceStorageAmount(currencyID);

        int availableStorage = maxStorageAmount - currentCurrency;

        StorageFullTextMesh.gameObject.SetActive(false);
        amountTextMesh.text = refundAmount.ToString() + " " + Currencies.GetLocalization(currencyID);

        int trueAmount = Mathf.Min(availableStorage, refundAmount);
        if (trueAmount < refundAmount) {
            StorageFullTextMesh.text = LocalizationDB.GetStringForID(152).Replace("[AMOUNT]", trueAmount.ToString()).Replace("[RESOURCE]", Currencies.GetLocalization(currencyID));
            StorageFullTextMesh.gameObject.SetActive(true);
        }
        // Chicken shows the second currency icon and gold shows the third; any other currency only
        // logs an error.
        switch (currencyID) {
            case (int)GameResource.Chicken:
                curr2Icon.gameObject.SetActive(true);
                break;
            case (int)GameResource.Gold:
                curr3Icon.gameObject.SetActive(true);
                break;
            default:
                Debug.LogError("Cannot handle unknown resource type!");
                break;
        }
    }

    /// <summary>
    /// The window is unregistered before the cancel runs. An agent training is cancelled only when
    /// its remaining WaitSeconds exceed the configured minimum; otherwise the window closes with no
    /// cancel.
    /// </summary>
    private void OnConfirmBtnClicked() {
        WindowManager.closeWin(gameObject, false);
        // targetBuildingState has not been destroyed yet, so no null suffices as condition
        if (targetBuildingState != null) {
            BuildModeUI.ActiveInstance.CancelBuildingActivity(targetBuildingState);
        } else if (targetAgentState != null) {
            if (targetAgentState.WaitSeconds > GameConfiguration.MinimumCancelSeconds) {
                BuildModeUI.ActiveInstance.CancelAgentConstruction(targetAgentState);
            }
        } else if (targetAgentUpgrade != null) {
            BuildModeUI.ActiveInstance.CancelUpgradeAgentType(targetAgentUpgrade);
        }

        Destroy(this.gameObject);
    }

    /// <summary>
    /// Helper function to close the window from external contexts
    /// </summary>
    public void Close() {
        // Uses the same path as the exit button, so outside callers also unregister the window.
        OnExitBtnClicked();
    }



    private void OnExitBtnClicked() {
        WindowManager.closeWin(gameObject, false);
        Destroy(this.gameObject);
    }
}
