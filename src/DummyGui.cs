using UnityEngine;

/// <summary>
/// Draws one texture in a fixed screen rectangle every GUI pass.
/// </summary>
public class DummyGui : MonoBehaviour
{

    public Texture2D Icon;
    public Rect Area = new Rect(16, 16, 128, 128);

    // Use this for initialization
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {

    }

    private void OnGUI()
    {

        GUI.DrawTexture(Area, Icon);

    }

}
