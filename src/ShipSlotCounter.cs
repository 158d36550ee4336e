using UnityEngine;

/// <summary>
/// Controller for the slotcounter with its two modes.
/// </summary>
public class ShipSlotCounter : MonoBehaviour {
    /// <summary>
    /// The count text.
    /// </summary>
    public tk2dTextMesh   countText;
    /// <summary>
    /// The bar.
    /// </summary>
    public tk2dUIProgressBar  bar;
    /// <summary>
    /// The button.
    /// </summary>
    public tk2dUIItem     button;
    /// <summary>
    /// The sprite template.
    /// </summary>
    public tk2dSprite     spriteTemplate;
    /// <summary>
    /// The ball1.
    /// </summary>
    public tk2dSprite     ball1;
    /// <summary>
    /// The ball2.
    /// </summary>
    public tk2dSprite     ball2;
    /// <summary>
    /// The ball3.
    /// </summary>
    public tk2dSprite     ball3;
    /// <summary>
    /// The ball4.
    /// </summary>
    public tk2dSprite     ball4;

    /// <summary>
    /// The previous ship capacity.
    /// </summary>
    private int previousShipCapacity;
    /// <summary>
    /// The last count.
    /// </summary>
    private int lastCount = -1;
    /// <summary>
    /// Sets up the counter.
    /// </summary>
    void OnEnable () {
        // Calls Update once at once so the counter is correct before the first frame.
        Update();
        button.OnClick += OnButtClicked;
    }
    /// <summary>
    /// Removes callbacks.
    /// </summary>
    void OnDisable () {
        button.OnClick -= OnButtClicked;
    }
    
    /// <summary>
    /// Updates the cannonballs.
    /// </summary>
    void updateCannonballs() {
        int ballCount = 0;
        foreach(AgentState agent in GameState.PlayerState.BattleAgentStates) {
            // Only agents whose template filter has the projectile bit count as cannonballs; at
            // most four are shown.
            if(agent.Template.Filter.Contains(AgentFilter.PROJECTILE_BIT)) {
                ballCount += 1;
            }
        }

        // Ball n is shown when the count is at least n; five or more shows all four.
        ball1.gameObject.SetActive(ballCount > 0);
        ball2.gameObject.SetActive(ballCount > 1);
        ball3.gameObject.SetActive(ballCount > 2);
        ball4.gameObject.SetActive(ballCount > 3);
    }
    
    /// <summary>
    /// Updates the cannonballs battle.
    /// </summary>
    void updateCannonballsBattle() {
        int ballCount = BattleManager.ActiveInstance.GetOffensiveAgentCount(SpecialIDsTable.ActiveInstance.CannonTypeID);
        ball1.gameObject.SetActive(ballCount > 0);
        ball2.gameObject.SetActive(ballCount > 1);
        ball3.gameObject.SetActive(ballCount > 2);
        ball4.gameObject.SetActive(ballCount > 3);
    }

    // Update is called once per frame
    void Update () {
        if(GameState.ActiveMode == GameState.BATTLEMODE) {
            int offenders = BattleManager.ActiveInstance.GetReadyOffensiveAgentCount();
            int totalAgents = GameState.PlayerState.BattleAgentStates.Count;

            // In battle the display only changes when the number of ready offenders changes.
            if(lastCount == offenders) {
                return;
            }
            
            updateCannonballsBattle();    
            
            countText.text = offenders.ToString();
            // Occupied space is scaled by the share of agents still ready; 20/40 space with 3 of 6
            // agents ready gives 0.5*0.5 = 0.25. previousShipCapacity keeps the value from before
            // the battle, and the division is by zero if it was never set.
            bar.Value =  GameState.PlayerState.OccupiedShipSpace / (float)previousShipCapacity 
                * (offenders / (float)totalAgents);
            lastCount = offenders;
            
            return;
        }

        int newCount = GameState.PlayerState.BattleAgentStates.Count;
        int shipCapacity = GameState.PlayerState.ShipCapacity;

        // Outside battle nothing is redrawn unless the agent count or the ship capacity has
        // changed.
        if((lastCount == newCount)
            && (shipCapacity == previousShipCapacity)) {
          return;
        }

        // When agents are added in battle or replay mode the display is left unchanged; lastCount is not
        // updated either, so the check runs again each frame.
        if(lastCount < newCount) {
            if(GameState.ActiveMode == GameState.BATTLEMODE || GameState.ActiveMode == GameState.REPLAYMODE) {
                // no new cannons in battle/replay
                return;
            }
        }
        
        
        updateCannonballs();    
        previousShipCapacity = shipCapacity;
            
        countText.text = (newCount).ToString();  
        // Fill = occupied space / capacity; 30 of 40 gives 0.75.
        bar.Value = GameState.PlayerState.OccupiedShipSpace / (float)shipCapacity;
        lastCount = newCount;

    }

    /// <summary>
    /// Called when [button clicked].
    /// </summary>
    void OnButtClicked() {
        // Do not allow the player to open infopanes in BattleMode
        if(GameState.ActiveMode == GameState.BATTLEMODE) {
            return;
        }
        BuildingState shipState = Grid.ActiveInstance.ShipState;
        
        // The ship's sprite is copied into spriteTemplate so the info window shows the current
        // ship look.
        SpriteHelper.SetBuildingSpriteFrom(spriteTemplate, shipState.BuildingObject, shipState.Template);
        GameObject infoWindow = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.InfoWindowShipPrefab);
        infoWindow.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
        infoWindow.transform.localPosition = infoWindow.transform.position;
        
        InfoScreenShip infoScreenShip = infoWindow.GetComponent<InfoScreenShip>();
        infoScreenShip.SetUpWindow(shipState.Template, spriteTemplate);
        
        WindowPopper windowPopper = infoWindow.GetComponent<WindowPopper>();
        if(windowPopper != null) {
            windowPopper.PopWindow(infoWindow);
        }
    }
}
