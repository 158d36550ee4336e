/*
 * Wraps an additively loaded sound manager scene behind static helpers for music, UI, positional
 * and agent sounds. LoadSoundManager starts a coroutine on a temporary object. The coroutine waits
 * until the scene can be streamed, loads it, marks the manager Available, applies the stored mute
 * settings and starts the home music. Until then most helpers return at once, so calls made
 * earlier are dropped, not queued. Positional sounds share one setup: linear rolloff between the
 * two distances below and no Doppler.
 */
using UnityEngine;
using System.Collections;

public static class SoundHelper
{
	/* We use slightly different values as sound needs to fade out or stop right after it reaches something.
	*/

	static float soundMaxDistance = 4.0f * 72.5f;
	/// <summary>
	/// Positional sounds stay at full volume within this distance and fade linearly to silence at
	/// soundMaxDistance, which is 4 × 72.5 = 290 units.
	/// </summary>
	static float soundMinDistance = 40.0f;

	/// <summary>
	/// Only the loading coroutine moves the state, from Unavailable to Loading to Available;
	/// nothing here sets it back.
	/// </summary>
	enum ManagerState
	{
		Unavailable, Loading, Available
	}

	/// <summary>
	/// Only playUiSound, and battleResult through it, check this flag; positional and agent sounds
	/// ignore it.
	/// </summary>
	static bool Muted = false;

	//! Load the sound manager scene.
	static ManagerState managerState = ManagerState.Unavailable;

	public static void LoadSoundManager()
	{
		// Once loading has started, a second call returns here instead of starting another
		// coroutine.
		if (managerState != ManagerState.Unavailable)
			return;
		
		// An empty MonoBehaviour is added only so that a static class has something to run the
		// coroutine on.
		GameObject initGameObj = new GameObject("SoundInitializer", typeof(SoundInitializerBehaviour));
		// The coroutine runs on this object, which the coroutine destroys after setup finishes.
		initGameObj.GetComponent<SoundInitializerBehaviour>().StartCoroutine( LoadAndInitializeSound( initGameObj ) );
	}

	private class SoundInitializerBehaviour : MonoBehaviour
	{
	}


	public static void  setMuted( bool value)
	{
		Muted = value;
	}

	static IEnumerator LoadAndInitializeSound(GameObject initializer) 
	{
		Debug.Log ("loading sound wp");
		managerState = ManagerState.Loading;
		// Polls once per frame until Unity reports that the scene's data can be loaded.
		while (Application.CanStreamedLevelBeLoaded ("SoundMan") == false) 
		{
			Debug.Log ("Waiting for sound manager...");
			yield return new WaitForEndOfFrame ();
		}
		AsyncOperation async = Application.LoadLevelAdditiveAsync ("SoundMan");
		yield return async;
		// Must be set before initializeSound and playHomeMusic, because both return without doing
		// anything unless the state is Available.
		managerState = ManagerState.Available;
		Debug.Log ("sound wp loaded, initializing sounds");		
		initializeSound ();	
		AtmoSoundUtility.ActiveInstance.initialize ();
		playHomeMusic ();
		
		GameObject.Destroy (initializer);
	}




	// starts the battle music
	public static void startBattleLoop ()
	{
		if (managerState != ManagerState.Available)
						return;

		SoundManager.PlayConnection ("fight");
	}

	public static void playHomeMusic()
	{
		if (managerState != ManagerState.Available)
			return;
		
		SoundManager.PlayConnection ("home");
	}

	// plays an UI soundEffect (like button clicks)
	public static void playUiSound( string soundName)
	{
		if (managerState != ManagerState.Available || Muted)
			return;
		
		AudioSource audiosource = SoundManager.PlaySFX (SoundManager.Load (soundName));
		
	}
	
	// plays the battle result sound
	public static void battleResult( bool hasWon)
	{
		// Goes through playUiSound, so the Muted flag and the manager state both apply.
		if (hasWon == true) {
			playUiSound ("battle_won"); 
		} else {
			playUiSound ("battle_lost");
		}
	}


	// instantiates and plays a sound AT the point specified by origin
	public static AudioSource play3DSound(string soundName, Vector3 origin, string soundGroupName = null, 
	                                      AudioClip clip = null, bool looping = false, float volume = 1.0f)
	        {
		if (managerState != ManagerState.Available)
						return null;

		// An explicit clip comes first, then a group name, then a single sound name. Mortar passes
		// the group building_collapse, so its sound name is not used.
		if (clip == null) {
						if (soundGroupName != null) {
								clip = SoundManager.LoadFromGroup (soundGroupName);
						} else
								clip = SoundManager.Load (soundName);
				}
		if (clip) {
						AudioSource audiosource = SoundManager.PlaySFX (clip, looping, 0f, volume, 1f, origin);
						if (audiosource) {
								audiosource.rolloffMode = AudioRolloffMode.Linear;
								audiosource.minDistance = soundMinDistance;
								audiosource.maxDistance = soundMaxDistance;
								audiosource.dopplerLevel = 0f;
						}

						return audiosource;
				} else
						Debug.Log ("NO sound found: " + soundName);

				return null;
		}

	// special function for playing an agent sound
	public static void playAgentSound(GameObject agentObj, int agentID, string soundName, bool noDelay = false, bool is2dSound = false)
	{
		if (managerState != ManagerState.Available)
			return; 

		// make priests sound similar to soldiers
		if( agentID == (int)SpecialIDsTable.ActiveInstance.PriestessTypeID)
			agentID = (int)SpecialIDsTable.ActiveInstance.GruntTypeID;

		// Listed enemy IDs borrow the sound group of a matching player unit and play at 0.4
		// volume.
		float agentVolume = 1f;
		float adjust = 0.4f;
				
		if (agentID == (int)AgentsDefinitions.ID_ENEMY.GRAAL_ORC) {
						agentVolume = adjust;
						agentID = (int)AgentsDefinitions.ID.BRAVE;
				} else if (agentID == (int)AgentsDefinitions.ID_ENEMY.GRAAL_RANGER) {
						agentVolume = adjust;
						agentID = (int)AgentsDefinitions.ID.HUNTER;
				} else if (agentID == (int)AgentsDefinitions.ID_ENEMY.GRAAL_NECROMANCER) {
						agentVolume = adjust;
						agentID = (int)AgentsDefinitions.ID.MARSH;
				} else if (agentID == (int)AgentsDefinitions.ID_ENEMY.GRAAL_TOTEM) {
						agentVolume = adjust;
						agentID = (int)AgentsDefinitions.ID.BONEY;
				} else if (agentID == (int)AgentsDefinitions.ID_ENEMY.GRAAL_SCOUT) {
						agentVolume = adjust;
						agentID = (int)SpecialIDsTable.ActiveInstance.GruntTypeID;
				}
								                       

		// special case: attacking different types of soldier agent use same attack sound as soldier
		if (soundName == "attack") {
			if( agentID == (int)AgentsDefinitions.ID.BONEY || agentID == (int)AgentsDefinitions.ID.MARSH 
			  || agentID == (int)AgentsDefinitions.ID.SHAMAN
			   )
				agentID = (int)SpecialIDsTable.ActiveInstance.GruntTypeID;
			else if( agentID == (int)AgentsDefinitions.ID.GIANT)
				agentID = (int)SpecialIDsTable.ActiveInstance.HeroTypeID;
			// Attack sounds always play at full volume, which overrides the 0.4 set above.
			agentVolume = 1f;
		}

		// A random delay of 0 to 0.6 s staggers agents that sound at the same moment; noDelay
		// removes it.
		float randomTime = UnityEngine.Random.Range (0.0f, 0.6f);
		if (noDelay) {
						randomTime = 0;
				}

		// Group names take the form id_soundName, so an id of 3 with attack gives 3_attack.
		string sound = agentID + "_" + soundName;

		if (SoundManager.GroupNameIsValid (sound)) {
			if (is2dSound) {
				// The 2D path plays on the agent object without the random delay or volume change,
				// then turns the source into a non-positional one.
				AudioSource asource = SoundManager.PlaySFX (agentObj, SoundManager.LoadFromGroup (sound));
						if (asource) {
								SoundManagerTools.make2D (ref asource);
						}
				} else {
						AudioSource audiosource = SoundManager.PlaySFX (SoundManager.LoadFromGroup (sound), false, randomTime, agentVolume, 1f, agentObj.transform.position);
						if (audiosource) {
								audiosource.rolloffMode = AudioRolloffMode.Linear;
								audiosource.minDistance = soundMinDistance;
								audiosource.maxDistance = soundMaxDistance;
								audiosource.dopplerLevel = 0f;
						}
				}
		} else{
			Debug.LogWarning ("Sound Group : " + sound + " , is invalid");
		}
	}

	// special function for playing a work (bricks, metal) sound
	public static void playWorkSound( GameObject agentObj, int resourceID)
	{
		if (managerState != ManagerState.Available)
						return;

		// This is the chance that a work tick makes a sound: 30% by default, 10% for Chicken and
		// 15% for Gold. The method returns when the random draw is higher.
		float adjustedPercentOptimal = 0.3f;
		string soundGroup = "work_pickaxe";
		
		if (resourceID == (int)GameResource.Chicken) {
			soundGroup = "work_roaster"; 
			adjustedPercentOptimal = 0.1f;
		}
		
		if (resourceID == (int)GameResource.Gold) {
			soundGroup = "work_goldmine";
			adjustedPercentOptimal = 0.15f; 
		}
		
		// reduce frequency of work sound
		float helper = UnityEngine.Random.value;
		if( helper > adjustedPercentOptimal)
						return;
		
		AudioSource audiosource = SoundManager.PlaySFX (SoundManager.LoadFromGroup (soundGroup), false, 0, 0.5f, 1, agentObj.transform.position);
		if (audiosource) {
						audiosource.rolloffMode = AudioRolloffMode.Linear;
						audiosource.minDistance = soundMinDistance;
						audiosource.maxDistance = soundMaxDistance;
						audiosource.dopplerLevel = 0f;
				}
	}



	// special function for playing the construction sound
	public static void playConstructionSound( Vector3 origin)
	{
		if (managerState != ManagerState.Available)
						return;
	
		AudioSource audiosource = SoundManager.PlaySFX (SoundManager.LoadFromGroup ("buildsounds"), false, 0, .8f, 1, origin);
		if (audiosource) {
						audiosource.rolloffMode = AudioRolloffMode.Linear;
						audiosource.minDistance = soundMinDistance;
						audiosource.maxDistance = soundMaxDistance;
						audiosource.dopplerLevel = 0f;
				}
		

	}

	public static void playProjectileImpactSound( Vector3 origin, int type = 0)
	{
		if (managerState != ManagerState.Available)
						return;
				
		string soundName = "jarImpact";
		// The type argument is unused; every impact plays "jarImpact".
		AudioSource audiosource = SoundManager.PlaySFX (SoundManager.Load (soundName), false, 0, 1, 1, origin);
		if (audiosource) {
			audiosource.rolloffMode = AudioRolloffMode.Linear;
			audiosource.minDistance = soundMinDistance;		
			audiosource.maxDistance = soundMaxDistance;		
			audiosource.dopplerLevel = 0;
		}


	}

	// plays the attack sound of a building
	public static void playBuildingAttackSound( GameObject bldgObj, int bldgID)
	{
		if (managerState != ManagerState.Available)
						return;

		// Built first but used only for buildings that have no special case below.
		string soundID = "building_attack_" + bldgID.ToString ();

		// lighthouse uses a captain's sound
		if (bldgID == (int)BuildingDefinitions.ID_WAVE.LIGHHOUSE) {
		        // The special cases call playAgentSound with noDelay and skip the building group
		        // lookup.
		        playAgentSound (bldgObj,  (int)SpecialIDsTable.ActiveInstance.HeroTypeID, "yeah", true);
			return;
		}

		// viking smithy gets attacked by a viking hornman (weponsound)
		if (bldgID == (int)BuildingDefinitions.ID_WAVE.VIKING_FORGE) {
			playAgentSound (bldgObj,  (int)AgentsDefinitions.ID.BRAVE, "yeah", true);
			return;
		}
		
		if (SoundManager.GroupNameIsValid (soundID)) { 
			AudioSource audiosource = SoundManager.PlaySFX (SoundManager.LoadFromGroup (soundID), false, 0, 1, 1, bldgObj.transform.position);
			if (audiosource) {
				audiosource.rolloffMode = AudioRolloffMode.Linear;
				audiosource.minDistance = soundMinDistance;
				audiosource.maxDistance = soundMaxDistance;
				audiosource.dopplerLevel = 0;
			}
		} else
			Debug.LogWarning ("Sound Group : " + soundID + " , is invalid");

	}

	public static void stopBattleLoop()
	{
		if (managerState != ManagerState.Available)
						return;

		SoundManager.StopMusic ();
	}


	/// <summary>
	/// Unlike most helpers, this does not check the manager state before calling the sound manager.
	/// </summary>
	public static void toggleMusicAndSound ()
	{	
		SoundManager.MuteMusic ();
		SoundManager.MuteSFX ();
	}

	public static void toggleMusic ()
	{			
		if (managerState != ManagerState.Available)
						return;

		// Calls MuteMusic only when the stored MusicSetting is 0; any other value leaves music
		// alone.
		if (ValueStore.ReadInt ("MusicSetting", (int)0) == 0) {
						SoundManager.MuteMusic ();
				} 
	}

	public static void onReturnHome ()
	{
		if (managerState != ManagerState.Available)
						return;

		// Same check as toggleMusic.
		if (ValueStore.ReadInt ("MusicSetting", (int)0) == 0) {
						SoundManager.MuteMusic ();
				}
	}


	// initializes sound settings from the stored preferences
	public static void initializeSound()
	{

		if (managerState != ManagerState.Available)
			return;

		// MuteSFX is called when the setting is 0 and SFX is muted, or when the setting is nonzero
		// and SFX is not muted. The music block below follows the same pattern.
		if (ValueStore.ReadInt ("SoundSetting",  (int)0) == 0) {
						if (SoundManager.IsSFXMuted ()) {
								SoundManager.MuteSFX ();
						}
		} else {
			if (!SoundManager.IsSFXMuted ())
				SoundManager.MuteSFX ();
		}

		if (ValueStore.ReadInt ("MusicSetting", (int)0) == 0) {
						if (SoundManager.IsMusicMuted ()) {
								SoundManager.MuteMusic ();
						}
		} else {
						if (!SoundManager.IsMusicMuted ())
								SoundManager.MuteMusic ();
		}

	}

}
