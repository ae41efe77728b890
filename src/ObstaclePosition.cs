using UnityEngine;

/// <summary>
/// The lanes an obstacle or bot covers; PlayerMovement.HitObstacle reads it during a lane change.
/// </summary>
public class ObstaclePosition : MonoBehaviour {
	public bool left;
	public bool center;
	public bool right;
}
