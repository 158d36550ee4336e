/*
 * Builds a horizontal row of selectable unit cards, one per offensive agent type that
 * BattleManager reports with a positive count, and tracks which card is marked. SetUpWindow
 * refills the row: old cards are destroyed, type IDs are sorted, and a clone of the hidden prefab
 * is placed at a growing x offset for each type. The first card is then selected. SetSelectedCard
 * is the single path for marking a card: it checks its guards, unmarks every card, marks one, and
 * passes the type ID to BattleModeUI. Awake sets the static instance and Close clears it, while
 * each OnEnable slides the graphics container up into place.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class BattleMenu : MonoBehaviour
{
    public tk2dUILayout AttackUnitCardPrefab; 
    public tk2dUIScrollableArea scrollableAreaQueue;

    public tk2dSlicedSprite backGround;
    public tk2dSlicedSprite backGround2;
    
    public GameObject graphicsContainer;

    public tk2dUIMask rightMask;
    public GameObject rightAnchor;


    /// <summary>
    /// Set by the most recent Awake and nulled by Close before the object is destroyed.
    /// </summary>
    private static BattleMenu activeInstance;
    public static BattleMenu ActiveInstance { get { return activeInstance; } }
    private float baseScreenRatio;
    private float ratioModifier;

    /// <summary>
    /// The final position is the container's placed position captured in Awake; the start position
    /// is 0.7 units below it.
    /// </summary>
    private Vector3 tweenFinalpos;
    private Vector3 tweenStartpos;


    private List<BattleCard> cards = new List<BattleCard>();
	public List<BattleCard> Cards {get{return cards;}}

	
    public void SetUpWindow() 
	{       
        FillTheScrollableArea();
        Debug.Log("BattleMenu SetUpWindow");
	}
    
    public void UpdateCardCounts()
    {
        foreach ( BattleCard card in cards )
        {
            card.UpdateCount();
        }
    }


    public void AdjustToScreen()
    {
        IngameUi.ActiveInstance.AdaptLayoutToCamera(this.gameObject.GetComponent<tk2dUILayout>());
    }
    
    public void SetSelectedCard(BattleCard markCard) 
    {               
        // The hero type can always be selected, but any other type only while agents of it remain;
        // an early return leaves the current mark as it was.
        if (markCard.TypeID != SpecialIDsTable.ActiveInstance.HeroTypeID && BattleManager.ActiveInstance.GetOffensiveAgentCount(markCard.TypeID) <= 0) return ;
        if (Tutorial.PreventBattlecardChange) 
        {
            Debug.Log("no manual change of battlecard!");
            return ;
        }
    
        // Clearing every card first means only markCard ends up marked.
        foreach (BattleCard card in cards) 
        {
            card.SetMarked(false);
        }
        
        markCard.SetMarked(true);
		
		SoundHelper.playAgentSound(this.gameObject, markCard.TypeID, "yeah", true, true);
        
		BattleModeUI.ActiveInstance.SetSelection(markCard.TypeID);
    }
    
    
    /// <summary>
    /// Counts as inside only when the ray's first hit collider has a card's root transform as its
    /// parent; a collider on the card root itself or deeper in its hierarchy does not count.
    /// </summary>
    public bool IsPointerInside() {        
        // mouse over on normal agent cards?
        if (!gameObject.activeSelf) return false;

        Ray ray = tk2dCamera.Instance.camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit = new RaycastHit();
        if (!Physics.Raycast(ray, out hit)) return false;

        bool subHit = false;
        Transform trsf = hit.collider.transform.parent;
        foreach (BattleCard bc in cards) {
            if (trsf == bc.transform) {
                subHit = true;
                break;
            }
        }
        
        return subHit;
    }
    
    
    void Awake() {
        activeInstance = this;
        // The prefab is only a template; clones are switched on in AddCardQue.
        AttackUnitCardPrefab.gameObject.SetActive(false);

        tweenFinalpos = this.graphicsContainer.transform.localPosition;
        tweenStartpos = new Vector3(tweenFinalpos.x, tweenFinalpos.y - 0.7f, tweenFinalpos.z);
    }
        
    void OnEnable() {
        // Resetting to the start position first makes every enable replay the 0.5 s slide.
        graphicsContainer.transform.localPosition = tweenStartpos;
        HOTween.To(graphicsContainer.transform, 0.5f,
                new TweenParms().Prop("localPosition", tweenFinalpos, false).Ease(EaseType.EaseOutCubic));
    }
    
    void OnDisable() {
      
    }
    	
    //counter is for spacing the unit cards
    void FillTheScrollableArea() 
	{
        // Destroying the previous cards lets this run again without duplicating the row.
        foreach (BattleCard go in cards)
        {
            Destroy(go.gameObject);
        }
        
        cards.Clear();

		BattleManager bmgr = BattleManager.ActiveInstance; 
		
		// Spacing equals the prefab's bounds width: with a width of 1.2, three cards land at x 0,
		// 1.2 and 2.4, and ContentLength becomes 3.6.
		float unitCardOffset = AttackUnitCardPrefab.GetMaxBounds().x - AttackUnitCardPrefab.GetMinBounds().x;
        float unitCounter = 0f;         

        // Copying the IDs and sorting them orders the cards by ascending type ID, whatever order
        // the manager enumerates them in.
        List<int> keys = new List<int>();
        foreach (int key in bmgr.GetOffensiveAgentTypeIDs()) {
            keys.Add(key);
        }
        keys.Sort();
        foreach (int type in keys)          
	    {
            // A skipped type does not advance unitCounter, so it leaves no gap in the row.
            if (BattleManager.ActiveInstance.GetOffensiveAgentCount(type) <= 0) {
                Debug.LogWarning("Battle agent type ID " + type + " has an invalid count!");
                continue;
            }
		
            GameObject ap = PrefabDB.ActiveInstance.GetAgentPortraitPrefab(type, 1);
			AddCardQue(type, ap, unitCounter);
			unitCounter += unitCardOffset;
		}
        scrollableAreaQueue.ContentLength = unitCounter;

        // This goes through SetSelectedCard, so its guards apply; if the tutorial blocks changes,
        // no card is marked.
        if (cards.Count > 0)
            SetSelectedCard(cards[0]);
    }
    
    void AddCardQue(int typeID, GameObject portPrefab, float offset) 
	{
        tk2dUILayout go = Instantiate(AttackUnitCardPrefab) as tk2dUILayout;
        go.transform.parent = scrollableAreaQueue.contentContainer.transform;
        // Keeps the prefab's own y so every card sits on the same line.
        go.transform.localPosition = new Vector3(offset, AttackUnitCardPrefab.transform.localPosition.y, 0);
        go.gameObject.SetActive(true);

        BattleCard bc = go.GetComponent<BattleCard>();
        bc.SetUp(typeID, portPrefab);
        cards.Add(bc);
    }
    
    public void Close()
    {
        activeInstance = null;
        GameObject.Destroy(gameObject);
    }
}
