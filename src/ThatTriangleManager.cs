using System.Collections.Generic;
using UnityEngine;

public class ThatTriangleManager : MonoBehaviour
{
	// The field: rowCount rows of equilateral triangles between y = -fieldHalfHeight and
	// +fieldHalfHeight (the line keeps within 3.75), in columnCount columns that follow the line.
	const int rowCount = 10;
	const int columnCount = 34;
	const float rowHeight = 0.8f;
	const float fieldHalfHeight = rowCount * rowHeight * 0.5f;
	const float behindLine = 12f;
	/// <summary>
	/// Side of an equilateral triangle 0.8 high: 1.6/√3 ≈ 0.924, also the width of a column.
	/// </summary>
	static readonly float side = rowHeight * 2f / Mathf.Sqrt( 3f);

	public int spikeBase = -3;
	public int spikeTip = 2;
	public int pauseMin = 1;
	public int pauseMax = 4;
	public Color topColor, botColor, wallColor, collideColor;
	public Color topColorTarget, botColorTarget, wallColorTarget, collideColorTarget;

	// [column slot, row * 2 (+1 for the one pointing down)]
	TriangleAnimation[,] triangles = new TriangleAnimation[columnCount, rowCount * 2];
	int firstColumn = 0;
	// x: where its base starts, y: 1 from the top, -1 from the bottom, z: its height in rows
	List<Vector3> spikes = new List<Vector3>();
	// the column of the next spike roll, top and bottom
	int[] nextSpikeColumn = new int[2];
	Vector3 linePosition = Vector3.zero;

	public void MyStart()
	{
		Mesh upMesh = new Mesh();
		// Both meshes wind clockwise in x, y, the side a ray along +z meets; the other winding
		// would never be hit.
		upMesh.vertices = new Vector3[] { Vector3.zero, new Vector3( side * 0.5f, rowHeight, 0f), new Vector3( side, 0f, 0f) };
		upMesh.SetTriangles( new int[] { 0, 1, 2 }, 0);
		Mesh downMesh = new Mesh();
		downMesh.vertices = new Vector3[] { new Vector3( 0f, rowHeight, 0f), new Vector3( side, rowHeight, 0f), new Vector3( side * 0.5f, 0f, 0f) };
		downMesh.SetTriangles( new int[] { 0, 1, 2 }, 0);

		for ( int slot = 0; slot < columnCount; ++slot)
		{
			for ( int i = 0; i < rowCount * 2; ++i)
			{
				GameObject triangle = new GameObject( "Triangle");
				triangle.AddComponent<MeshFilter>().mesh = i % 2 == 0 ? upMesh : downMesh;
				triangle.AddComponent<MeshCollider>().sharedMesh = i % 2 == 0 ? upMesh : downMesh;
				triangles[slot, i] = triangle.AddComponent<TriangleAnimation>();
			}
		}

		// floor(-12 / 0.924) = -13: the field starts at x ≈ -12.0 and runs 34 columns to x ≈ 19.4.
		firstColumn = Mathf.FloorToInt( -behindLine / side);
		nextSpikeColumn[0] = nextSpikeColumn[1] = firstColumn;
		for ( int column = firstColumn; column < firstColumn + columnCount; ++column)
		{
			PlaceColumn( column);
		}
	}

	// columns that fall behind the line are moved ahead
	public void SetCurrentLinePosition( Vector3 position)
	{
		linePosition = position;
		int wantedFirstColumn = Mathf.FloorToInt( ( position.x - behindLine) / side);
		while ( firstColumn < wantedFirstColumn)
		{
			PlaceColumn( firstColumn + columnCount);
			++firstColumn;
		}
	}

	// a new run: no spikes on the field in sight, the next ones beyond it
	public void ResetInfo()
	{
		spikes.Clear();
		nextSpikeColumn[0] = nextSpikeColumn[1] = firstColumn + columnCount + 2;
		foreach ( TriangleAnimation triangle in triangles)
		{
			triangle.isSpike = false;
			triangle.turn = 0f;
		}
	}

	void PlaceColumn( int column)
	{
		for ( int edge = 0; edge < 2; ++edge)
		{
			// Spikes only reach rightward from their start, so rolling through column + 2 lists
			// every spike that can touch this column before InSpike is asked.
			while ( nextSpikeColumn[edge] <= column + 2)
			{
				AddSpike( edge);
			}
		}

		// C# % keeps the sign: column -13 gives -13, then (-13 + 34) % 34 = 21.
		int slot = ( column % columnCount + columnCount) % columnCount;
		for ( int i = 0; i < rowCount * 2; ++i)
		{
			int row = i / 2;
			bool down = i % 2 == 1;
			// Alternate triangles shift half a side so up and down ones tile.
			Vector3 corner = new Vector3( column * side + ( ( row + ( down ? 1 : 0)) % 2) * side * 0.5f, -fieldHalfHeight + row * rowHeight, 0f);
			Vector3 center = corner + new Vector3( side * 0.5f, rowHeight * ( down ? 2f : 1f) / 3f, 0f);
			TriangleAnimation triangle = triangles[slot, i];
			triangle.transform.position = corner;
			triangle.IsTop = center.y > 0f;
			triangle.isSpike = InSpike( center);
			triangle.turn = 0f;
		}
	}

	// a spike of Random.Range( spikeBase, spikeTip + 1) rows (none when 0 or less) on one
	// edge, then Random.Range( pauseMin, pauseMax + 1) columns without one
	void AddSpike( int edge)
	{
		// From -3 to 2 only 1 and 2 make a spike: two rolls in six.
		int height = ThatDataManager.IsTutorial ? 0 : Random.Range( spikeBase, spikeTip + 1);
		if ( height > 0)
		{
			spikes.Add( new Vector3( nextSpikeColumn[edge] * side, edge == 0 ? 1f : -1f, height));
		}
		// At least one column even without a spike, so the loop in PlaceColumn ends; height 2 and
		// pause 3 move it 5 columns.
		nextSpikeColumn[edge] += Mathf.Max( height, 1) + Random.Range( pauseMin, pauseMax + 1);
		spikes.RemoveAll( spike => spike.x + spike.z * side < firstColumn * side);
	}

	// a spike is a triangle of rows: its base on the edge, its tip height rows in
	bool InSpike( Vector3 center)
	{
		foreach ( Vector3 spike in spikes)
		{
			float depth = fieldHalfHeight - center.y * spike.y;
			// Narrows from the whole base at the edge to nothing at height rows: a 2-row spike is
			// 1.85 wide at the edge, 0 at 1.6 in.
			float halfWidth = spike.z * side * 0.5f * ( 1f - depth / ( spike.z * rowHeight));
			if ( Mathf.Abs( center.x - spike.x - spike.z * side * 0.5f) < halfWidth)
			{
				return true;
			}
		}
		return false;
	}

	// the field as one mesh, coloured by where each triangle is and how far it has turned
	public void UpdateCombinedMesh( ref GameObject combined)
	{
		TriangleAnimation collided = null;
		RaycastHit hit;
		// From just in front of the field along +z, so it meets the triangle under the line; none
		// gives null.
		if ( Physics.Raycast( new Ray( linePosition - Vector3.forward, Vector3.forward), out hit))
		{
			collided = hit.collider.GetComponent<TriangleAnimation>();
		}

		Vector3[] vertices = new Vector3[triangles.Length * 3];
		Color[] colors = new Color[vertices.Length];
		int[] indices = new int[vertices.Length];
		int n = 0;
		foreach ( TriangleAnimation triangle in triangles)
		{
			Color color = Color.Lerp( triangle.IsTop ? topColor : botColor, wallColor, triangle.turn);
			if ( triangle == collided && triangle.IsWall())
			{
				color = collideColor;
			}
			foreach ( Vector3 vertex in triangle.GetComponent<MeshFilter>().mesh.vertices)
			{
				vertices[n] = triangle.transform.position + vertex;
				colors[n] = color;
				indices[n] = n;
				++n;
			}
		}

		MeshFilter filter = combined.GetComponent<MeshFilter>();
		if ( filter.mesh == null)
		{
			filter.mesh = new Mesh();
		}
		filter.mesh.Clear();
		filter.mesh.vertices = vertices;
		filter.mesh.colors = colors;
		filter.mesh.SetTriangles( indices, 0);
	}
}
