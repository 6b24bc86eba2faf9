// Stand-in for an outside pathfinding package in Radar's AStar mode: on the player, it answers
// "TargetPosition" with a straight route from the player to the target in player.path.
using UnityEngine;

public class RouteFinder : MonoBehaviour
{
	public void TargetPosition(Vector3 target)
	{
		GetComponent<Player>().path = new[] { transform.position, target };
	}
}
