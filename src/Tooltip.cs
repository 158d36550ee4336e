using UnityEngine;

/// <summary>
/// Shows a tooltip near the cursor position.
/// </summary>
/// Should be global and not inherited.
public class Tooltip : MonoBehaviour
{
    private static Tooltip activeInstance = null;
	
    public static Tooltip ActiveInstance{
        get { return activeInstance; }
    }
    /// <summary>
    /// The message textmesh.
    /// Shows the info message.
    /// </summary>
    public tk2dTextMesh messageTextMesh = null;

    /// <summary>
    /// The message background.
    /// contaiter for the message.
    /// </summary>
    public tk2dSlicedSprite messageBg = null;

    /// <summary>
    /// Tip distance.
    /// distance of tooltip from cursor.
    /// </summary>
    float tipXOffset = 0.0f;

    /// <summary>
    /// The mouse position.
    /// absolute position of the cursor.
    /// </summary>
    Vector3 mousePosition;

    /// <summary>
    /// The tooltip delay.
    /// delay between cursor enter into button and show up of tooltip.
    /// </summary>
    float tooltipDelay = 0.0f;

    /// <summary>
    /// The current LocalizationDB ID.
    /// </summary>
    int currentLocaID = -1;

    /// <summary>
    /// The current localization string.
    /// </summary>
    string currentLocaString = string.Empty;

    /// <summary>
    /// Sets the with LocalizationDB.
    /// </summary>
    /// <param name="locaId">LocalizationDB identifier.</param>
    public void setLoca(int locaId)
    {
        this.currentLocaID = locaId;
        this.currentLocaString = LocalizationDB.GetStringForID(locaId);
        // The tooltip is hidden at once, and it is shown again only after the delayed show call.
        this.gameObject.SetActive(false);
		

        if(this.currentLocaString.IndexOf("[PLAYERMAXGOLD]") > -1)
        {
            // Placeholders are replaced by their current player values; a placeholder that is
            // absent is left alone.
            this.currentLocaString = this.currentLocaString.Replace("[PLAYERMAXGOLD]", GameState.PlayerState.ComputeResourceStorageCapacity(3).ToString());
        }
        if (this.currentLocaString.IndexOf("[NUMBUILDACCEL_BONUS]") > -1)
        {
            this.currentLocaString = this.currentLocaString.Replace("[NUMBUILDACCEL_BONUS]", GameState.PlayerState.Bonus_Baumeister.ToString());
        }				
		// The level XP branch runs only when the string holds no [PLAYERMAXCHICKEN] placeholder.
		if(this.currentLocaString.IndexOf("[PLAYERMAXCHICKEN]") > -1)
        {
            this.currentLocaString = this.currentLocaString.Replace("[PLAYERMAXCHICKEN]", GameState.PlayerState.ComputeResourceStorageCapacity(2).ToString());
        }
        else
        {
            if (locaId == 291)
            {
              // XP thresholds grow with the square of the level. For example, at level 3 with
              // scale s, lvlOne = 4s and lvlNext = 9s, so the span to the next level is 5s.
              float lvlOne = (1 - GameState.PlayerState.Level) * (1 - GameState.PlayerState.Level) * GameConfiguration.ExperienceToLevelScale;
              float lvlNext = (GameState.PlayerState.Level) * (GameState.PlayerState.Level) * GameConfiguration.ExperienceToLevelScale;
              int currentXp = GameState.PlayerState.ExperiencePoints - (int)(lvlOne);
              int nextXp = (int)(lvlNext) - (int)(lvlOne);
              this.currentLocaString = this.currentLocaString.Replace("[CURRENTLEVELXP]", currentXp.ToString());
              this.currentLocaString = this.currentLocaString.Replace("[NEXTLEVELXP]", nextXp.ToString());
            }
        }

        // show is invoked by name, so renaming that method would silently break the tooltip.
        this.Invoke("show", this.tooltipDelay); 
    }

    /// <summary>
    /// Clears the LocalizationDB.
    /// </summary>
    /// <param name="locaId">LocalizationDB identifier.</param>
    public void clearLoca(int locaId)
    {
        // Only the tooltip that is currently showing is cleared, so a late clear from another item
        // does not hide it.
        if (locaId == this.currentLocaID)
        {
            this.CancelInvoke("show");
            this.gameObject.SetActive(false);
            this.currentLocaID = -1;
        }
    }

    /// <summary>
    /// Clear tooltip visability.
    /// </summary>
    public void clear()
    {
        this.CancelInvoke("show");
        this.gameObject.SetActive(false);
        this.currentLocaID = -1;
    }

    /// <summary>
    /// Init this instance.
    /// unity func callback
    /// </summary>
    void Start()
    {
		activeInstance = this;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unity update callback clears the tooltip on mouse down.
    /// </summary>
    void Update()
    {
        // Any left click hides the tooltip and cancels a pending show.
        if (Input.GetButtonDown("Left Click"))
        {
            this.clear();
        }
    }

    /// <summary>
    /// Position the tooltip.
    /// </summary>
    void position()
    {
        mousePosition = tk2dCamera.Instance.camera.ScreenToWorldPoint(Input.mousePosition);

        // Near the right screen edge, the tooltip is moved left by its own width plus a margin so
        // that it stays on screen.
        if (Input.mousePosition.x > Screen.width * 0.8f)
        {
            mousePosition.x -= this.tipXOffset;
        }
        this.gameObject.transform.position = mousePosition;
    }
	
    /// <summary>
    /// Show tooltip.
    /// </summary>
    void show()
	{
        this.messageTextMesh.text = this.currentLocaString;

        Bounds dimensions = this.messageTextMesh.GetEstimatedMeshBoundsForString(this.currentLocaString);

        // Small paddings are added around the measured text bounds.
        float width = (dimensions.max.x - dimensions.min.x) + 0.1f;
        float height = (dimensions.max.y - dimensions.min.y + 0.04f) * 1.12f;

        BoxCollider bgCollider = this.gameObject.GetComponent<BoxCollider>();
        Vector3 colSize = bgCollider.size;
        // The ratio between background size and collider size is read before the collider is
        // resized, so the background keeps its scale relative to the collider.
        float conLabel = this.messageBg.dimensions.y / bgCollider.size.y;
		
        colSize.x = width;
        colSize.y = height;

		
        bgCollider.size = colSize;
        Vector2 dims = this.messageBg.dimensions;
        dims.y = bgCollider.size.y * conLabel;
        dims.x = bgCollider.size.x * conLabel;
		
		
        messageBg.dimensions = dims;
		
        // The offset is set before position() runs, which uses it.
        tipXOffset = bgCollider.size.x + 0.2f;
        position();

        this.gameObject.SetActive(true);
    }
}
