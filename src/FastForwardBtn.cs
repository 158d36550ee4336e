/*
 * Replay speed control: each click on Button advances to the next entry of SpeedValues, shows the
 * matching SpeedStates object and passes the speed to ReplayManager. showRepeatButton swaps Button
 * for RepeatButton and stops the battle timer; clicking RepeatButton hides this object and asks
 * the server to replay the current battle. Click handlers are attached in OnEnable and detached in
 * OnDisable.
 */
using UnityEngine;
using Holoville.HOTween;
using UnityBSONClient;

public class FastForwardBtn : MonoBehaviour
{

    public GameObject[] SpeedStates;
    public float[] SpeedValues;
    public tk2dUIItem Button;
    public tk2dUIItem RepeatButton;
    public tk2dTextMesh RepeatButtonLabel;
    private int currentState;

    // Animation vars
    private Vector3 tweenFinalpos;
    private Vector3 tweenStartpos;


    // Use this for initialization
    private void Awake()
    {
        RepeatButtonLabel.text = LocalizationDB.GetStringForID(328);

        tweenFinalpos = gameObject.transform.localPosition;
        // The slide-in starts one unit to the left of the Awake-time position.
        tweenStartpos = new Vector3(tweenFinalpos.x - 1, tweenFinalpos.y, tweenFinalpos.z);
    }

    private void OnEnable()
    {
        Button.gameObject.SetActive(true);
        RepeatButton.gameObject.SetActive(false);
        // Every enable resets to the first speed, and UpdateState applies it to ReplayManager at
        // once.
        currentState = 0;
        UpdateState();
        // Paired with the removals in OnDisable so that re-enabling never stacks duplicate
        // handlers.
        Button.OnClick += OnButtClicked;
        RepeatButton.OnClick += repeatReplay;

        gameObject.transform.localPosition = tweenStartpos;
        HOTween.To(gameObject.transform, 1.0f, new TweenParms().Prop("localPosition", tweenFinalpos, false).Ease(EaseType.EaseInOutExpo));
    }

    private void OnDisable()
    {
        Button.OnClick -= OnButtClicked;
        RepeatButton.OnClick -= repeatReplay;
    }

    private void repeatReplay()
    {
        // Hides itself before queuing the replay command for the current BattleID.
        gameObject.SetActive(false);
        CommandQueue.PushToServer(new ServerCmdIslandAttackReplay(BattleManager.ActiveInstance.BattleID));
    }


    public void showRepeatButton()
    {
        Button.gameObject.SetActive(false);
        gameObject.transform.localPosition = tweenStartpos;
        HOTween.To(gameObject.transform, 1.0f, new TweenParms().Prop("localPosition", tweenFinalpos, false).Ease(EaseType.EaseInOutExpo));
        RepeatButton.gameObject.SetActive(true);

        BattleTimer.ActiveInstance.StopCounter();
    }


    private void OnButtClicked()
    {
        // Wraps around: with three speeds, state 2 goes back to 0. SpeedStates must be in the same
        // order as SpeedValues.
        currentState = (currentState + 1) % SpeedValues.Length;
        UpdateState();
    }

    private void UpdateState()
    {
        int i = 0;
        foreach (GameObject obj in SpeedStates)
        {
            // Only the object whose index equals currentState stays active.
            obj.SetActive(i == currentState);
            i++;
        }
        ReplayManager.SetPlaybackSpeed(SpeedValues[currentState]);
    }
}
