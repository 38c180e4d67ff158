/*
 * Editor gizmos for a region node: a thin colored plate at the object's origin, plus a larger
 * white outline while the node is selected.
 */
using System.Collections.Generic;

using UnityEngine;

using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Skill;

namespace Assets.Script.Data
{
	public class DamageNode : MonoBehaviour
	{
		private const float DISPLAY_SCALE = 20.0f;

		[SerializeField]
		public int regionId = -1;
		[HideInInspector]
		public Color color = Color.green;
		[HideInInspector]
		public List<EDisasterType> disasters = null;

        public void OnDrawGizmos()
		{
			// Drawing in local space makes the shapes follow the node's position, rotation and
			// scale; the 1.4 by 1.4 plate sits 0.03 above the origin.
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.color = color;
			Vector3 basicCenterPosition = Vector3.zero;
			basicCenterPosition.y = 0.03f;
			Gizmos.DrawCube(basicCenterPosition, new Vector3(1.4f, 0.01f, 1.4f));
		}

		public void OnDrawGizmosSelected()
		{
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.color = color;
			Vector3 basicCenterPosition = Vector3.zero;
			basicCenterPosition.y = 0.03f;
			Gizmos.DrawCube(basicCenterPosition, new Vector3(1.4f, 0.01f, 1.4f));
			Gizmos.color = Color.white;
			// The 3 by 3 outline lies on the origin plane, just under the raised plate.
			Gizmos.DrawWireCube(Vector3.zero, new Vector3(3.0f, 0.01f, 3.0f));
        }
    }
}
