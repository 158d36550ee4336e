/*
 * Shows a horizontally scrolling window of achievement cards. Awake measures one card's width from
 * the template layout's bounds. Start publishes the instance, sets the title and builds the cards.
 * SetUpAchievements destroys any earlier cards and clones the template once per entry, placing the
 * clones side by side one card width apart. It then sizes the scroll content to the total width
 * and pops the window.
 */
using System.Collections.Generic;

using UnityEngine;

public class AchievementsScreen : MonoBehaviour
{

    public tk2dUILayout cardPrefab;
    
    


    /// <summary>
    /// Holds every card clone so that a rebuild can destroy them before adding new ones.
    /// </summary>
    List<GameObject> cards = new List<GameObject>();


    public tk2dUIScrollableArea scrollableArea;
    public tk2dUIItem closeButton;
    public tk2dTextMesh titleText;

    public tk2dUIItem backGround;

    private float cardWidth;

    /// <summary>
    /// Set in Start so other code can reach the open screen through ActiveInstance.
    /// </summary>
    private static AchievementsScreen activeInstance = null;

    public List<GameObject> Cards {
        get {
            return cards;
        }
    }

    public static AchievementsScreen ActiveInstance {
        get {
            return activeInstance;
        }
    }

    private void Start() {
        activeInstance = this;

        titleText.text = LocalizationDB.GetStringForID(42);

        SetUpAchievements();
        
    }

    private void Awake() {
        // Width is the layout's max x minus its min x. Awake runs before Start, so the width is
        // known before any card is placed.
        cardWidth = cardPrefab.GetMaxBounds().x - cardPrefab.GetMinBounds().x;
    }



    private void OnEnable() {
        closeButton.OnClick += OnCloseBtnClicked;
        backGround.OnClick += OnCloseBtnClicked;
        WindowManager.openWin(gameObject, false);
    }

    private void OnDisable() {
        closeButton.OnClick -= OnCloseBtnClicked;
        backGround.OnClick -= OnCloseBtnClicked;
    }

    public void SetUpAchievements() {

        //Clear existing cards
        foreach (GameObject card in cards) {
            Destroy(card);
        }
        cards.Clear();

        // The template is hidden so that only clones show; AddCard activates each clone.
        cardPrefab.gameObject.SetActive(false);

        List<Achievements.Entry> localachievements = Achievements.GetAchievements();

        float offset = 0;

        foreach (Achievements.Entry achievement in localachievements) {
            AddCard(achievement, offset);
            // For example, three entries with width 200 are placed at x 0, 200 and 400, giving a
            // content length of 600.
            offset += cardWidth;
        }

        scrollableArea.ContentLength = offset;

        WindowPopper wp = gameObject.GetComponent<WindowPopper>();
        if (wp != null) {
            wp.PopWindow(gameObject);
        }
    }

    private void AddCard(Achievements.Entry achievement, float offset) {
        tk2dUILayout card = Instantiate(cardPrefab) as tk2dUILayout;
        card.transform.parent = scrollableArea.contentContainer.transform;

        // Each clone keeps the template's local y, so all cards sit on one row.
        card.transform.localPosition = new Vector3(offset, cardPrefab.transform.localPosition.y, 0);

        card.gameObject.SetActive(true);

        AchievementCard vis = card.GetComponent<AchievementCard>();
        vis.SetUp(achievement);
        
        cards.Add(card.gameObject);

    }

    private void OnCloseBtnClicked() {
        CloseWindow();
    }

    public void CloseWindow() {
        WindowManager.closeWin(gameObject, false);
        Destroy(this.gameObject);
    }
}
