/*
 * Editor gizmo that draws a wire sphere at this object and a line from its parent.
 */
using UnityEngine;

public class GizmoParentToEmpty : MonoBehaviour
{
	public Color _color;

	public void OnDrawGizmos()
	{
		Gizmos.color = _color;
		Gizmos.DrawWireSphere(this.transform.position, 0.3f);
		Gizmos.DrawLine(this.transform.parent.position, this.transform.position);
	}
}
