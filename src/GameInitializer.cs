/*
 * Sets frame rate and time scale, returns to the loader scene when the connection is closed or
 * else loads sounds, then removes itself.
 */
using UnityEngine;

public class GameInitializer : MonoBehaviour
{
	private void Awake()
	{
		Application.targetFrameRate = 60;
		Time.timeScale = 1f;
		if (NetworkConnection.IsClosed())
		{
			Application.LoadLevel("loader");
		} else 
		{
			SoundHelper.LoadSoundManager();
		}
		Destroy(this);
	}
}
