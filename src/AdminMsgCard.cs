/*
 * Shows an admin message as a card that switches between a headline with a shortened body and the
 * full body. SetUp trims the body to fit two lines and uses the details button's collider to
 * convert text bounds into background units. It then stores a collapsed and an open background
 * size. Each click on the details button swaps the text, arrow rotation, background size, color
 * and collider height, then asks the news screen to rearrange its cards.
 */
using UnityEngine;

public class AdminMsgCard : MonoBehaviour 
{

    int condensedBodyLength = 128;

    public tk2dTextMesh HeadlineText;
    public tk2dTextMesh BodyText;

    public tk2dUIItem detailsButton;
    public tk2dSlicedSprite cardBg;
    public tk2dSprite arrow;

    public Color collapsedColor = Color.yellow;
    public Color openColor = Color.yellow;

    Vector3 arrowBaseAngles;
    Vector3 arrowOpenAngles;

    Vector2 baseBgDimensions;
    Vector2 openBgDimensions;

    /// <summary>
    /// Background units per collider unit. SetUp must set it before height or adjustCollider is
    /// used.
    /// </summary>
    float pixelratio;

    UnityBSONClient.AdminMsgDAO entry;

    string condensedMessage;

    bool detailsOn = false;

    public NewsScreen newsScreen;


	void Awake () 
    {
	
	}

    public void SetUp(UnityBSONClient.AdminMsgDAO entry) 
    {
        this.entry = entry;
        HeadlineText.text = entry.title;

        // Height of two lines of text, which is the limit the collapsed body must fit within.
        Bounds sampleHeight = BodyText.GetEstimatedMeshBoundsForString("X\nX");

        condensedMessage = entry.msg.Substring(0, Mathf.Min(condensedBodyLength, entry.msg.Length));

        // Drops one character at a time until the text plus ellipsis is no taller than two lines.
        while (BodyText.GetEstimatedMeshBoundsForString(condensedMessage + "...").size.y 
                > sampleHeight.size.y)
        {
            condensedMessage = condensedMessage.Substring(0, condensedMessage.Length-1);
        }

        BodyText.text = condensedMessage + "...";

        BoxCollider col = detailsButton.GetComponent<BoxCollider>();
        // Read before adjustCollider resizes the collider. For example, a 200-high background over
        // a 2-high collider gives a ratio of 100.
        pixelratio = cardBg.dimensions.y / col.size.y;

        // Both sizes start from the prefab's background size, and only y is changed below.
        openBgDimensions = baseBgDimensions = cardBg.dimensions;

        // compute all the values
        float baseBgHeight = baseBgDimensions.y + (sampleHeight.max.y - sampleHeight.min.y) * pixelratio;

        // With the numbers above, a two-line sample of 0.5 and a full message of 1.5 give 250
        // collapsed and 350 open.
        Bounds expandedBounds = BodyText.GetEstimatedMeshBoundsForString(entry.msg);
        float openBgHeight = baseBgDimensions.y + (expandedBounds.max.y - expandedBounds.min.y) * pixelratio;

        baseBgDimensions.y = baseBgHeight;
        openBgDimensions.y = openBgHeight;

        cardBg.dimensions = baseBgDimensions;
        cardBg.color = collapsedColor;

        adjustCollider(baseBgDimensions.y);

    }

    /// <summary>
    /// Card height in collider units for the current state; with the example numbers this is 2.5
    /// collapsed or 3.5 open.
    /// </summary>
    public float height {
        get {
            if(detailsOn == true) {
                return openBgDimensions.y / pixelratio;
            }
            else {
                return baseBgDimensions.y / pixelratio;
            }
        }
    }

    private void adjustCollider(float height) {
        BoxCollider col = detailsButton.GetComponent<BoxCollider>();

        Vector3 size = col.size;
        size.y = height / pixelratio;
        col.size = size;

        Vector3 center = col.center;
        // A center at minus half the height makes the collider extend downward from its origin, so
        // the top edge stays fixed as the card grows.
        center.y = -height * 0.5f / pixelratio;
        col.center = center;
    }

    void OnEnable() 
    {
        arrowBaseAngles = arrow.transform.localEulerAngles;

        arrowOpenAngles = new Vector3(arrow.transform.localEulerAngles.x, arrow.transform.localEulerAngles.y, arrow.transform.localEulerAngles.z + 180);

        detailsButton.OnClick += toggleDetails;
    }

    void OnDisable()  
    {
        detailsButton.OnClick -= toggleDetails;
    }

    private void toggleDetails() 
    {
        detailsOn = !detailsOn;

        if(detailsOn == true) {
            BodyText.text = entry.msg;
            arrow.transform.localEulerAngles = arrowOpenAngles;
            cardBg.dimensions = openBgDimensions;
            cardBg.color = openColor;
            adjustCollider(openBgDimensions.y);
        }
        else {
            BodyText.text = condensedMessage + "...";
            arrow.transform.localEulerAngles = arrowBaseAngles;
            cardBg.dimensions = baseBgDimensions;
            cardBg.color = collapsedColor;
            adjustCollider(baseBgDimensions.y);
        }

        // Runs after the new size is applied, so the rearrangement sees the updated height.
        newsScreen.rearrangeCards();

    }


}
