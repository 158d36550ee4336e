using UnityEngine;

/// <summary>
/// Input cursor.
/// Displays the black inputcursor
/// </summary>
public class InputCursor : MonoBehaviour {

    /// <summary>
    /// The parent text mesh.
    /// TextMesh the is connected to this button.
    /// Of the button hasn't any TextMesh the cursor will not displayed.
    /// </summary>
    public tk2dTextMesh parentTextMesh = null;

    /// <summary>
    /// Cursor color.
    /// </summary>
    public Color cursorColor = Color.black;

    /// <summary>
    /// Blink Dureation.
    /// </summary>
    public float blinkDuration = 0.5f;

    /// <summary>
    /// cursor alternate color for the blink effect.
    /// </summary>
    public Color cursorAltColor = Color.black;

    /// <summary>
    /// The cursor position.
    /// </summary>
    Vector3 cursorPos;

    /// <summary>
    /// Height of parent textmash.
    /// </summary>
    float lineHeight = 0;

    /// <summary>
    /// Parent INput.
    /// </summary>
    tk2dUITextInput parentInput = null;

    /// <summary>
    /// The withcursor text mesh.
    /// textmesh copy of 'parentTextMesh' for the cursor position.
    /// Hidden textmash.
    /// </summary>
    tk2dTextMesh withcursorTextMesh = null;


    /// <summary>
    /// Initialisation.
    /// </summary>
    void Awake()
    {
        // GetComponent may return null if this object has no tk2dUITextInput.
        this.parentInput = this.gameObject.GetComponent<tk2dUITextInput>();
        // The alternate color is the cursor color with alpha 0, so blinking switches between
        // visible and transparent.
        this.cursorAltColor = new Color(this.cursorColor.r, this.cursorColor.g, this.cursorColor.b, 0.0f);

        // The height of "X" is used as the line height, so parentTextMesh must be assigned before
        // Awake runs.
        this.lineHeight = this.parentTextMesh.GetEstimatedMeshBoundsForString("X").max.y;
        
        this.withcursorTextMesh = Instantiate(this.parentTextMesh) as tk2dTextMesh;
        this.withcursorTextMesh.transform.parent = this.parentTextMesh.transform;
        // The tiny z offset places the copy just behind the parent text mesh.
        this.withcursorTextMesh.transform.localPosition = new Vector3(0.0f, 0.0f, 0.001f);
        this.withcursorTextMesh.transform.localScale = this.parentTextMesh.transform.localScale;
        // The copy is activated before its text is set and deactivated afterwards, so it starts
        // hidden.
        this.withcursorTextMesh.gameObject.SetActive(true);
        this.withcursorTextMesh.text = " |";
        this.withcursorTextMesh.gameObject.SetActive(false);
    }

    /// <summary>
    /// show/update the cursor during that button is focused.
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// Updates the cursor position.
    /// Dummy
    /// </summary>
    public void UpdateCursorPosition()
	{
    }
    
    void OnDisable()
    {
    }

    void OnEnable()
    {
    }

    void onMessageClicked(){
    }
}
