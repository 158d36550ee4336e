/*
 * Window that lists battle records as a vertical column of cards in a scrollable area. When
 * enabled, it either asks the server for the attack history or, if this instance already has
 * entries, rebuilds the cards from them. SetUp replaces all cards for a given list and stores that
 * list in a static field, which addEntry then extends at the front. The scroll position is saved
 * on disable into a static field and restored by SetUp, so it carries over between openings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityBSONClient;

public class BattleLogScreen : MonoBehaviour
{
	private static BattleLogScreen activeInstance = null;
	public static BattleLogScreen ActiveInstance { get { return activeInstance; } }


	////////////////////////////////
	/// INITIALIZE
	////////////////////////////////
	
	private void Awake()
	{
		activeInstance = this;
		LoaderText.text = LocalizationDB.GetStringForID(301);
		// The card height is measured once from the prefab's bounds and then used as a fixed
		// spacing. The prefab is hidden afterwards so that only its clones appear.
		cardHeight = CardPrefab.GetMaxBounds().y - CardPrefab.GetMinBounds().y;
		CardPrefab.gameObject.SetActive(false);
		cards = new List<GameObject>();
		
		// Awake runs before OnEnable, so each new instance clears the shared list and its first
		// OnEnable always sends a history request.
		battleLogEntries = null;
	}
	
	private void Start()
	{
		TitleText.text = LocalizationDB.GetStringForID(90);
	}

	private void OnEnable()
	{
		LoaderText.gameObject.SetActive(true);
		CloseButton.OnClick += OnCloseBtnClicked;
		BackGround.OnClick += OnCloseBtnClicked;
		DescriptionText.text = LocalizationDB.GetStringForID(257);
		WindowManager.openWin(gameObject, false);

		// With no list, the loader text stays visible until SetUp is called with a list; otherwise
		// the cards are rebuilt straight away.
		if (battleLogEntries == null)
		{
			//Request history from server
			CommandQueue.PushToServer(new ServerCmdIslandAttackHistory());
		}
		else
		{
			SetUp(battleLogEntries);
		}
	}

	private void OnDisable()
	{
		CloseButton.OnClick -= OnCloseBtnClicked;
		BackGround.OnClick -= OnCloseBtnClicked;
		battlelogScrollValue = ScrollableArea.Value;
	}

	
	////////////////////////////////
	/// NEW ENTRY
	////////////////////////////////
	public static void addEntry(BattleLogEntry entry)
	{
		// Before any list has been loaded, the new entry is not stored anywhere.
		if(battleLogEntries != null)
		{
			// Inserting at index 0 keeps the newest entry at the top of the list.
			battleLogEntries.Insert(0, entry);
		}
		
	}
	
	
	////////////////////////////////
	/// SET UP CARDS
	////////////////////////////////
	public void SetUp(List<BattleLogEntry> entries)
	{
		LoaderText.gameObject.SetActive(false);
		Debug.Log("BattleLogEntries: " + entries);
		
		battleLogEntries = entries;
		
		// Destroys the cards from any earlier call so that repeated SetUp calls do not stack
		// duplicate cards.
		foreach (GameObject cardObj in cards)
		{
			Destroy(cardObj);
		}
		
		cards.Clear();
	
		float offset = 0f;
		foreach (BattleLogEntry entry in entries)
		{
			// Each card sits one card height below the previous one. Example: with cardHeight 0.5,
			// the third card goes to y = -1.0, and three cards give a ContentLength of 1.5.
			AddCard(entry, -offset);
			offset += cardHeight;
		}
		// The description text is shown only when the list is empty.
		DescriptionText.gameObject.SetActive(cards.Count == 0);
	
		ScrollableArea.ContentLength = offset;
		// Restores the scroll value that OnDisable saved, after ContentLength has been set for the
		// new content.
		ScrollableArea.Value = battlelogScrollValue;
		
		
		WindowPopper popper = this.gameObject.GetComponent<WindowPopper>();
		if(popper != null)
		{
			popper.PopWindow(this.gameObject);
		}
	}

	private void AddCard(BattleLogEntry entry, float offset)
	{
		tk2dUILayout card = Instantiate(CardPrefab) as tk2dUILayout;
		card.transform.parent = ScrollableArea.contentContainer.transform;
		card.transform.localPosition = new Vector3(CardPrefab.transform.localPosition.x, offset, 0f);
		card.gameObject.SetActive(true);
		
		BattleLogCard cardComponent = card.GetComponent<BattleLogCard>();
		cardComponent.SetUp(entry);
		
		cards.Add(card.gameObject);
	}
	
	
	// utility functions
	public void Close()
	{
		// Does the same as CloseWindow: it deregisters the window and then destroys it.
		WindowManager.closeWin(gameObject, false);
		Destroy(gameObject);
	}

	private void OnCloseBtnClicked()
	{
		CloseWindow();
	}
	
	public void CloseWindow()
	{
		WindowManager.closeWin(this.gameObject, false);
		Destroy(gameObject);
	}
	
	
	////////////////////////////////
	/// VARIABLES
	////////////////////////////////
	public tk2dUILayout CardPrefab;
	public tk2dUIScrollableArea ScrollableArea;
	public tk2dUIItem CloseButton;
	public tk2dTextMesh TitleText;
	public tk2dTextMesh DescriptionText;
	public tk2dTextMesh LoaderText;
	public tk2dUIItem BackGround;
	
	private static List<BattleLogEntry> battleLogEntries;
	private List<GameObject> cards;
	private float cardHeight;
	
	private static float battlelogScrollValue;
}
