/*
 * Draws a wire sphere gizmo at this object, with a configurable color and radius.
 */
using UnityEngine;

public class GizmoPoint : MonoBehaviour
{
	public Color _color = Color.white;
	public float _size = 0.3f;

	public void OnDrawGizmos()
	{
		Gizmos.color = _color;
		Gizmos.DrawWireSphere(this.transform.position, _size);
	}
}
