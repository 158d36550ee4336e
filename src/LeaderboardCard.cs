/*
 * One row of the player leaderboard. SetUp copies name, rank, skulls and level from the entry,
 * tints the background by rank and marks the row that holds the local player's name. The visit
 * button opens a player detail window with the entry and that same tint.
 */
using UnityEngine;
using UnityBSONClient;

public class LeaderboardCard : MonoBehaviour
{
    public tk2dTextMesh RankText;
    public tk2dTextMesh NameText;
    public tk2dTextMesh PointsText;
    public tk2dTextMesh LevelText;
    public tk2dUIItem VisitButton;
    public tk2dSlicedSprite bg;
    public tk2dSprite playerMarker;
    public Color goldColor, silverColor, bronzeColor;
    Color thisCardColor;
    public LeaderboardEntry entry;

    public void SetUp(LeaderboardEntry entry)
    {
        this.entry = entry;
        NameText.text = entry.data.name;
        RankText.text = HumanReadable.StringOfInt(entry.data.rank);
        PointsText.text = HumanReadable.StringOfInt(entry.data.skulls);
        LevelText.text = UserState.CalculateLevel(entry.data.xp).ToString();

        // Ranks 1 to 3 are gold, 4 to 20 silver and 21 to 50 bronze; for example, rank 20 is
        // silver and rank 21 bronze. Ranks above 50 keep the prefab's color.
        if(entry.data.rank < 4){
            bg.color = goldColor;
        }else if(entry.data.rank < 21){
            bg.color = silverColor;
        }else if(entry.data.rank < 51){
            bg.color = bronzeColor;
        }

        // The final tint is kept so the detail window opened by OnBtnClicked matches the row.
        thisCardColor = bg.color;

        playerMarker.gameObject.SetActive(entry.data.name == GameState.PlayerState.Name);
    }

    void OnEnable()
    {
        VisitButton.OnClick += OnBtnClicked;
    }

    void OnDisable()
    {
        VisitButton.OnClick -= OnBtnClicked;
    }

    void OnBtnClicked()
    {
        PlayerDetailScreen window = PlayerDetailScreen.Create();
        window.Setup(entry, thisCardColor);
    }
}
