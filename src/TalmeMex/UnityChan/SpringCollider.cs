/*
 * Draws a green wire sphere of the given radius while the object is selected.
 */
using UnityEngine;

namespace TalmeMex.UnityChan
{
	public class SpringCollider : MonoBehaviour
	{
		public float radius = 0.5f;

		private void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere (transform.position, radius);
		}
	}
}
