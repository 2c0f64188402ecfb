using UnityEngine;

public class WaypointGizmo : MonoBehaviour
{
  void 	OnDrawGizmos()
  {
    // Draws an icon only in the editor Scene view to mark the waypoint.
    Gizmos.DrawIcon(this.transform.position, "waypoint.png", false /* don't use gizmo colours */);
  }
}
