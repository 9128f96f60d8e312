using UnityEngine;

/// <summary>
/// A pie slice for the stats charts: a triangle fan from 12 o'clock clockwise to endAngle
/// (degrees), using up to `elements` segments for the full circle. The mesh is rebuilt whenever
/// endAngle changes.
/// </summary>
public class BuildCircleMesh : MonoBehaviour
{
	public float endAngle = 0f;
	public int elements = 36;
	public float radius = 1f;

	private Mesh m_mesh;
	private float m_builtAngle = -1f;

	void Update()
	{
		if (endAngle != m_builtAngle)
		{
			Rebuild();
		}
	}

	private void Rebuild()
	{
		if (m_mesh == null)
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter == null)
			{
				filter = gameObject.AddComponent<MeshFilter>();
			}
			m_mesh = new Mesh();
			filter.mesh = m_mesh;
		}
		m_builtAngle = endAngle;
		float sweep = Mathf.Clamp(endAngle, 0f, 360f);
		int segments = Mathf.CeilToInt(elements * sweep / 360f);
		Vector3[] vertices = new Vector3[segments + 2];
		int[] triangles = new int[segments * 3];
		vertices[0] = Vector3.zero;
		for (int i = 0; i <= segments; i++)
		{
			float angle = Mathf.Min(i * 360f / elements, sweep) * Mathf.Deg2Rad;
			vertices[i + 1] = new Vector3(Mathf.Sin(angle) * radius, Mathf.Cos(angle) * radius, 0f);
			if (i < segments)
			{
				triangles[i * 3] = 0;
				triangles[i * 3 + 1] = i + 1;
				triangles[i * 3 + 2] = i + 2;
			}
		}
		m_mesh.Clear();
		m_mesh.vertices = vertices;
		m_mesh.triangles = triangles;
	}
}
