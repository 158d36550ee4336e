/*
 * Blinks switchObj: it stays visible for onDuration seconds, then hidden for a random 1 to 4
 * seconds, and repeats.
 */
using UnityEngine;

public class WaterHighlights : MonoBehaviour
{
    public GameObject switchObj;

    float nextOnTime;
    float offTime;
    public float onDuration = 0.5f;

    void Awake()
    {
        
    }

	void OnEnable ()
	{
        switchObj.renderer.material.color = Color.red;
	}

    void Update()
    {
        if (Time.time > offTime && switchObj.activeSelf == true)
        {
            switchObj.SetActive(false);

            Debug.Log("BAMM OFF");
            // offTime starts at 0 and changes only when hiding, so an active object is hidden on
            // the first Update.
            nextOnTime = Time.time + Random.value * 3.0f + 1.0f;
            offTime = nextOnTime + onDuration;
        }
        else if (Time.time > nextOnTime & switchObj.activeSelf == false)
        {
            switchObj.SetActive(true);
            Debug.Log("BAMM ON");
        }

    }
	
}
