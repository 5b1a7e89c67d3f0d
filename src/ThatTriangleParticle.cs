/*
 * ExplodeAt sends 24 particles out from one point, each in a random direction at 2 to 6 units a
 * second, and restarts their one second life. Every Update moves them and rebuilds a mesh with one
 * triangle per particle; the mesh is created on the MeshFilter the first time. The triangles
 * shrink and fade as life runs down.
 */
using UnityEngine;

public class ThatTriangleParticle : MonoBehaviour
{
	const int particleCount = 24;
	const float lifeTime = 1f;

	Vector3[] positions = new Vector3[particleCount];
	Vector3[] velocities = new Vector3[particleCount];
	float life = 0f;
	Mesh mesh;

	// a burst of small triangles from position, flying out and fading within lifeTime
	public void ExplodeAt( Vector3 position)
	{
		for ( int i = 0; i < particleCount; ++i)
		{
			positions[i] = position;
			velocities[i] = Quaternion.AngleAxis( Random.Range( 0f, 360f), Vector3.forward) * Vector3.right * Random.Range( 2f, 6f);
		}
		life = lifeTime;
	}

	void Update()
	{
		if ( mesh == null)
		{
			mesh = new Mesh();
			GetComponent<MeshFilter>().mesh = mesh;
		}
		life = Mathf.Max( life - Time.deltaTime, 0f);
		float size = 0.15f * life / lifeTime;
		Color color = new Color( 1f, 1f, 1f, life / lifeTime);
		Vector3[] vertices = new Vector3[particleCount * 3];
		Color[] colors = new Color[vertices.Length];
		int[] indices = new int[vertices.Length];
		for ( int i = 0; i < vertices.Length; ++i)
		{
			int particle = i / 3;
			if ( i % 3 == 0)
			{
				// Each particle moves once per frame, on its first vertex.
				positions[particle] += velocities[particle] * Time.deltaTime;
			}
			// The corners sit at 0, 120 and 240 degrees around the particle. Size starts at 0.15
			// and is 0.075 at half life.
			vertices[i] = positions[particle] + Quaternion.AngleAxis( i % 3 * 120f, Vector3.forward) * Vector3.up * size;
			colors[i] = color;
			indices[i] = i;
		}
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.SetTriangles( indices, 0);
	}
}
