/*
 * Lists admin messages as cards in a scroll area. SetUp destroys the old cards, asks displayEntry
 * which entries to show and stacks one card per shown entry downward by each card's height. It
 * then sets the scroll length to the total height plus 2.5%. displayEntry keeps, per message, the
 * day of year it was recorded as viewed in the value store, and each message's two flags decide
 * how that record gates display.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using UnityEngine;

using UnityBSONClient;

public class NewsScreen : MonoBehaviour 
{
	public tk2dUILayout NewsCardPrefab;
	public tk2dUIScrollableArea ScrollableArea;
	List<GameObject>	cards;

	public tk2dUIItem CloseButton;
	public tk2dTextMesh TitleText;
	public tk2dTextMesh NoNewsText;

	public tk2dUIItem BackGround;

	void Awake()
	{
		// The prefab is a hidden template in the scene; AddCard activates each copy.
		NewsCardPrefab.gameObject.SetActive(false);
		cards = new List<GameObject>();
	}

	void Start() {
		this.TitleText.text = LocalizationDB.GetStringForID(348);
    }

	void OnEnable()
	{
		CloseButton.OnClick += OnCloseBtnClicked;
		BackGround.OnClick += OnCloseBtnClicked;
        WindowManager.openWin(this.gameObject, false);
	}

	void OnDisable()
	{
		CloseButton.OnClick -= OnCloseBtnClicked;
		BackGround.OnClick -= OnCloseBtnClicked;
	}

	/// <summary>
	/// Restacks the existing cards from 0 downward, each placed at the running offset before its
	/// height is subtracted. For example, heights 2 and 3 give y 0 and -2, and a content length of
	/// 5 × 1.025 = 5.125.
	/// </summary>
	public void rearrangeCards(){
		float offset = 0f;
		foreach(GameObject go in cards) {
			go.transform.localPosition = new Vector3(NewsCardPrefab.transform.localPosition.x, offset, 0);
			AdminMsgCard card = go.GetComponent<AdminMsgCard>();
			offset -= card.height;
		}
		ScrollableArea.ContentLength = -offset * 1.025f;
	}

	public void SetUp(Collection<AdminMsgDAO> entries)
	{
		Debug.Log("AdminMsgDAO: " + entries);
		foreach(GameObject go in cards) Destroy(go);
		cards.Clear();
		
		float offset = 0f;

		foreach(AdminMsgDAO entry in entries) {
			if(displayEntry(entry)) {
				// AddCard receives the negated running total, so each card sits below the previous
				// one: heights 2 and 3 put the cards at 0 and -2.
				float height = AddCard(entry, -offset);
				offset += height;
			}
		}
		ScrollableArea.ContentLength = offset * 1.025f;

		WindowPopper wp = gameObject.GetComponent<WindowPopper>();
		if(wp != null)
			wp.PopWindow(gameObject);
	}

	/// <summary>
	/// Every-login without one-day always shows. Every-login with one-day shows on first view
	/// (recording today) and again on that recorded day, but not after. One-day alone shows only on
	/// first view. With neither flag it shows unless the record equals today, and each showing
	/// rewrites the record to today, so at most once per day.
	/// </summary>
	bool displayEntry(AdminMsgDAO entry) {
		// Always display permanent login msgs
		if(entry.isEveryLogin && !entry.isOnlyOneDay) {
			return true;
		}

		// Prefix plus message id gives each message its own record; -1 means no record yet.
		string MsgKey = "msgViewed" + entry.id;
		int dayMsgHasBeenViewed = ValueStore.ReadInt(MsgKey, -1);
		Debug.Log(".dayMsgHasBeenViewed: " + dayMsgHasBeenViewed);
		Debug.Log(".DayOfYear: " + DateTime.Now.DayOfYear);

		if(entry.isEveryLogin && entry.isOnlyOneDay) {
			if(dayMsgHasBeenViewed == DateTime.Now.DayOfYear) {
				return true;
			} else if(dayMsgHasBeenViewed == -1) {
				ValueStore.WriteInt(MsgKey, DateTime.Now.DayOfYear);
				return true;
            } else {
				return false;
			}
		} else if(!entry.isEveryLogin && entry.isOnlyOneDay) {
			if(dayMsgHasBeenViewed == DateTime.Now.DayOfYear) {
				return false;
			} else if(dayMsgHasBeenViewed == -1) {
				ValueStore.WriteInt(MsgKey, DateTime.Now.DayOfYear);
				return true;
			} else {
				return false;
			}
		} else if(!entry.isEveryLogin && !entry.isOnlyOneDay) {
			if(dayMsgHasBeenViewed == DateTime.Now.DayOfYear) {
				return false;
			} else {
				ValueStore.WriteInt(MsgKey, DateTime.Now.DayOfYear);
				return true;
            }
		} else {
			// Default case, this should and cannot happen
			return false;
        }

	}

	/// <summary>
	/// Clones the template under the scroll container at the given y, activates and fills it, and
	/// tracks it so SetUp can destroy it later. Returns the card height for the caller's running
	/// offset.
	/// </summary>
	float AddCard(AdminMsgDAO entry, float offset) {
        
		tk2dUILayout go = Instantiate(NewsCardPrefab) as tk2dUILayout;
		go.transform.parent = ScrollableArea.contentContainer.transform; 
		go.transform.localPosition = new Vector3(NewsCardPrefab.transform.localPosition.x, offset, 0);
		go.gameObject.SetActive(true);

		AdminMsgCard card = go.GetComponent<AdminMsgCard>();
		card.SetUp(entry);
		cards.Add(go.gameObject);
		return card.height;
	}
	
	public void Close()
	{
		WindowManager.closeWin(this.gameObject, false);
		Destroy (this.gameObject);
	}
	
	void OnCloseBtnClicked ()
	{
		CloseWindow();
	}
	/// <summary>
	/// Unlike the portal screens, destroys the whole GameObject, not just the component.
	/// </summary>
	public void CloseWindow(){
		WindowManager.closeWin(this.gameObject, false);
		Destroy (this.gameObject);
	}
}
