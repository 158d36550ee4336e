/*
 * Flies an object along a curved path between where it starts and the player's ship, with the
 * curve's control point at the midpoint raised by Height. Progress moves by Speed per second, so
 * the default 0.2 takes five seconds; reverse starts at the ship and runs back. The object is
 * destroyed once progress leaves 0 to 1 or the game is not in replay mode.
 */
using UnityEngine;

public class JumpToShip : MonoBehaviour
{
    public float Speed = 0.2f;
    public float Height = 20.0f;
    public bool reverse = false;
    public TrailRenderer trail;

    private Vector3 startJumpPosition;
    private Vector3 endJumpPosition;
    private Vector3 jumpControlePoint;
    private float progress;

    void Start()
    {
        this.startJumpPosition = this.transform.position;
        this.endJumpPosition = GameState.PlayerState.ShipState.BuildingObject.transform.position;
        this.jumpControlePoint = (endJumpPosition + startJumpPosition) * 0.5f;
        this.jumpControlePoint.y += this.Height;
        if (trail != null)
        {
            this.trail.sortingLayerName = "Overlay";
        }
        if (reverse)
        {
            progress = 1;
            transform.position = endJumpPosition;
        }
    }

    void Update()
    {

        if (reverse)
        {
            progress -= Time.deltaTime * Speed;
        }
        else
        {
            progress += Time.deltaTime * Speed;
        }

        // On finishing, progress is forced to 1, so even a reverse trip ends snapped to the ship
        // before destruction.
        if (progress > 1.0f || progress < 0 || GameState.ActiveMode != GameState.REPLAYMODE)
        {
            progress = 1.0f;
            this.transform.position = GeneralHelper.DoBezier(this.startJumpPosition, this.jumpControlePoint, this.endJumpPosition, progress);
            Destroy(this.gameObject);
            return;
        }
        else
        {
            this.transform.position = GeneralHelper.DoBezier(this.startJumpPosition, this.jumpControlePoint, this.endJumpPosition, progress);
            return;
        }

    }
}
