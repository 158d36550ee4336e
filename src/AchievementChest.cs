/*
 * Shows one reward chest from an integer state: below 1 closed, exactly 1 open with jewels, above
 * 1 open and empty.
 */
using UnityEngine;

public class AchievementChest : MonoBehaviour
{
	public tk2dSprite chestClosed;
	public tk2dSprite chestOpen;
	public tk2dSprite jewels;

	public AchievementChest() {}

	public void setState(int state) {
		chestClosed.gameObject.SetActive(state<1);
		chestOpen.gameObject.SetActive(state>0);
		jewels.gameObject.SetActive(state==1);
	}
}
