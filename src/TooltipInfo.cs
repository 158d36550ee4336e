using UnityEngine;

/// <summary>
/// Tooltip info.
/// </summary>
public class TooltipInfo : MonoBehaviour {

    /// <summary>
    /// The LocalizationDB ID the belongs to this object.
    /// </summary>
    public int LocalizationDbId = 1;

    /// <summary>
    /// Is shows tooltip on mobile devices?
    /// </summary>
    public bool showOnMobile = false;

    /// <summary>
    /// The item.
    /// </summary>
    private tk2dUIItem item;

    /// <summary>
    /// The current item.
    /// unused
    /// </summary>
    static tk2dUIItem currentItem;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // item must be a tk2dUIItem on this same object, or the handlers below fail.
        item = gameObject.GetComponent<tk2dUIItem>();
    }

    /// <summary>
    /// unity callback
    /// </summary>
    void OnEnable()
    {
      // The click handler is wired only when showOnMobile is set. Otherwise nothing in this class
      // ever calls setTooltip.
      if (this.showOnMobile)
      {
        item.OnClick += toggleTooltip;
      }
    }
    
    /// <summary>
    /// unity callback
    /// </summary>
    void OnDisable()
    {
      if (this.showOnMobile)
      {
        item.OnClick -= toggleTooltip;
      }
    }

    /// <summary>
    /// Toggles the tooltip.
    /// </summary>
    void toggleTooltip()
    {
      this.setTooltip();
    }

    /// <summary>
    /// Sets the tooltip via LocalizationDB ID.
    /// </summary>
    void setTooltip()
    {
      // This requires a Tooltip to have run Start, or ActiveInstance is null.
      Tooltip.ActiveInstance.setLoca(this.LocalizationDbId);
    }
    
    /// <summary>
    /// Clears the tooltip.
    /// </summary>
    void clearTooltip()
    {
      Tooltip.ActiveInstance.clearLoca(this.LocalizationDbId);
    }
}
