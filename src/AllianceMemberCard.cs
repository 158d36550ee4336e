/*
 * Drives one member row in an alliance list. SetUp shows the member's name and skulls, switches on
 * the rank sprite and starts the row unselected. A click on the details button is routed by type
 * to AllianceScreen (0) or AllianceRealDetailScreen (1), and that screen handles selection.
 */
using UnityEngine;
using UnityBSONClient;

public class AllianceMemberCard : MonoBehaviour 
{
    public tk2dTextMesh NameText;
    public tk2dTextMesh SkullsText;
    public tk2dUIItem DetailsButton;
    public tk2dSlicedSprite cardBg;
    
    public tk2dSprite[] RankSprites;
		
    public AllianceMemberEntry entry;
    int type;
    
    public Color unselectedColor = Color.blue;
    public Color selectedColor = Color.blue;
	
	public void SetUp(AllianceMemberEntry entry, int type = 0)
	{
	    this.entry = entry;
	    this.type = type;
	    NameText.text   = entry.member.name;
	    SkullsText.text = entry.member.skulls.ToString();
	    
        // Rank is 1-based: rank 1 shows RankSprites[0]. A rank of 0 or above the array length
        // throws; earlier rank sprites are not switched off here.
        RankSprites[entry.member.rank-1].gameObject.SetActive(true);
        
        setSelected(false);
	}

    public void setSelected(bool value)
    {
        if(value)
        {
         cardBg.color = selectedColor;
        }
        else
        {
          cardBg.color = unselectedColor;
        }
    }
	
	void OnEnable() 
    {
          DetailsButton.OnClick += OnDetailsBtnClicked;
	}
    
    void OnDisable()
    {
        DetailsButton.OnClick -= OnDetailsBtnClicked;
    }
    


    private void OnDetailsBtnClicked()
    {
        if(type == 0)
        {
            AllianceScreen.ActiveInstance.ShowUserActions(this);
        }
        else  if(type == 1)
        {
            // Any type other than 0 or 1 makes the click do nothing.
            AllianceRealDetailScreen.ActiveInstance.ShowUserActions(this);
        }
    }
}


public class AllianceMemberEntry
{
    public ClanMemberDAO member;
    
    public AllianceMemberEntry(ClanMemberDAO member)
    {
        this.member = member;
    }
}
