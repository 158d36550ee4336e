/*
 * A hire-screen card for one agent template that shows its portrait, cost and currency icon, and
 * hires the agent on click or repeatedly while held. Update grays the portrait when the building's
 * hire queue can't fit the agent, and turns the cost red when the player can't afford it. A click
 * checks lock state, then queue fit, then cost, before asking the build UI to construct the agent.
 * After that it refreshes the hire screen. The info button opens a stats window for the template.
 */
using UnityEngine;

public class AgentCard : MonoBehaviour 
{

    public tk2dSprite IconSprite;
    public tk2dUIItem AgentButton;
    public tk2dUIItem InfoButton;

    public tk2dTextMesh costTextMesh;

    public tk2dSprite currency1Icon;
    public tk2dSprite currency2Icon;
    public tk2dSprite currency3Icon;

    public Color LockedPortraitColor = Color.grey;
    public Color LockedCardColor = Color.grey;

    /// <summary>
    /// Seconds between repeated hires while the agent button is held down.
    /// </summary>
    float maxHoldTime = 0.1f;

    AgentTemplate template;
    GameObject prefab;
    HireScreen hireScreen;
    BuildingState buildingState;
    bool locked;

    bool holdButton;
    float currentHoldTime;

    Color texColor;

    void OnEnable()
    {
        // Captured as the affordable cost color that Update restores.
        texColor = costTextMesh.color;
        AgentButton.OnClick += OnAgentBtnClicked;
        AgentButton.OnUp += OnAgentBtnUp;
        AgentButton.OnDown += OnAgentBtnDown;

        InfoButton.OnClick += OnInfoBtnClicked;
    }

    void OnDisable()
    {
        AgentButton.OnClick -= OnAgentBtnClicked;
        AgentButton.OnUp -= OnAgentBtnUp;

        InfoButton.OnClick -= OnInfoBtnClicked;
        AgentButton.OnDown -= OnAgentBtnDown;
    }

    private void OnAgentBtnDown()
    {
        // A press that lands on the info button does not start repeat hiring.
        if(!OverInfobutton())
        {
            holdButton = true;
            // Starting below zero delays the first repeat to 0.6 seconds (0.5 + 0.1). Later
            // repeats come every 0.1 seconds because Update resets the timer to 0.
            currentHoldTime = -0.5f;
        }
        
    }

    bool OverInfobutton()
    {
        // Only the first collider hit under the pointer is compared with the info button.
        Ray ray = tk2dCamera.Instance.camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit = new RaycastHit();
        
        if (Physics.Raycast (ray, out hit)) 
		{
            if(hit.collider.gameObject == InfoButton.gameObject)
            {
                return true;    
            }
            
        }
        return false;
    }

    private void OnAgentBtnUp()
    {
        holdButton = false;
    }

    void Update()
    {
        if(holdButton)
        {
            currentHoldTime += Time.deltaTime;
            if(currentHoldTime >= maxHoldTime)
            {
                OnAgentBtnClicked();
                currentHoldTime = 0;
            }
        }
        HireQueue queue = buildingState.HireQueue;
        // If the hire queue doesn't fit this agent, gray out the portrait.
        if(queue != null && !queue.Fits(template.Size))
        {
            IconSprite.color = LockedPortraitColor;
            // We don't return here because the cost text color still has to
            // reflect whether the player can afford this agent.
        }
        else if(!locked)
            IconSprite.color = Color.white;

        // Because they could have used crystals to buy some credits (or something)
        // we want to constantly be checking if they can afford this card.
        if(GameState.PlayerCanAfford(template.TrainingResource, template.TrainingCost, false))
        {
            costTextMesh.color = texColor;
        }
        else
        {
            costTextMesh.color = PrefabLibrary.ActiveInstance.ColorTextRed;
        }
    }

    public void SetUp(BuildingState buildingState, AgentTemplate template, GameObject prefab, GameObject portrait, bool locked, HireScreen hirescreen)
    {
        this.hireScreen = hirescreen;
        this.prefab = prefab;
        this.template = template;
        this.buildingState = buildingState;
        SpriteHelper.SetSpriteFrom(IconSprite, portrait, "BuildingSprite");
        costTextMesh.text = HumanReadable.StringOfInt(template.TrainingCost);

        // Only the icon matching resource 1, 2 or 3 is shown; any other value shows no currency
        // icon.
        currency1Icon.gameObject.SetActive(template.TrainingResource == 1);
        currency2Icon.gameObject.SetActive(template.TrainingResource == 2);
        currency3Icon.gameObject.SetActive(template.TrainingResource == 3);

        // Update resets the portrait to white only when the card is not locked, so a locked card
        // stays gray.
        this.locked = locked;
        if(locked)
            IconSprite.color = LockedPortraitColor;
    }

    void OnAgentBtnClicked() 
    {
        // A locked agent only triggers the hire screen's locked notice.
        if(locked)
        {
            hireScreen.SayLocked(template);
            return;
        }
        HireQueue queue = buildingState.HireQueue;
        // If the hire queue doesn't fit this agent, disallow construction.
        if(queue == null || !queue.Fits(template.Size))
        {
            // Shows localized text 213 with the agent's name in place of [X], in the alert color.
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(213).Replace("[X]", template.Name), OnscreenMessages.ActiveInstance.alertColor, false);
            return;
        }
        // Only an affordable agent is constructed; otherwise the click has no further effect.
        if(GameState.PlayerCanAfford(template.TrainingResource, template.TrainingCost, true))
        {
            BuildModeUI.ActiveInstance.ConstructAgent(buildingState, template, prefab);

            hireScreen.UpdateQueueCards(queue);
            // HERO_BIT & PROJECTILE_BIT types mean player-controlled.
            if(template.Filter.Contains(AgentFilter.HERO_BIT.With(AgentFilter.PROJECTILE_BIT)))
            {
                hireScreen.UpdateTroops();
            }
            
        }

    }

    void OnInfoBtnClicked()
    {
        GameObject infoScreen = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.InfoAgentWindowPrefab);
        InfoScreenAgent script = infoScreen.GetComponent<InfoScreenAgent>();

        script.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
        // Reparenting keeps the world position, so this reapplies the spawned world position as
        // the local offset under the GUI parent.
        script.transform.localPosition = script.transform.position;
        script.SetUpWindow(template);
        
    }
}
