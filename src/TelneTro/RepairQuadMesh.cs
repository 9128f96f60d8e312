using UnityEngine;

namespace TelneTro
{
	// Assign a true quad mesh to our mesh filter.
	public class RepairQuadMesh : MonoBehaviour {
	
		public Mesh quadMesh;
		
		/// <summary>
		/// Runs in Awake, before any Start. A MeshFilter must exist on this object.
		/// </summary>
		void Awake () {
			MeshFilter mf = gameObject.GetComponent<MeshFilter>();
			mf.mesh = quadMesh;
		}
	
	}

}
