/*
 * Moves a line forward each frame in a zigzag, turning between fixed headings of -60 and 60
 * degrees by input, and flattening it against a top and bottom y bound. It draws the line's trail
 * as a triangle mesh held in a fixed ring buffer. MyStart must run once to create the meshes, and
 * StartGame resets position and state. GameUpdate then reads input, advances the position, appends
 * twelve vertices and rebuilds the mesh; MenuUpdate does the same without input. Turn flags set by
 * UpdateInput or StayInBound are consumed in UpdateLineVertexs, which bends the trail's side
 * vertices around each corner.
 */
using UnityEngine;

public class ThatLineManager : MonoBehaviour {
	/// <summary>
	/// Speed in world units per second; UpdateInput restores it whenever the slow keys are
	/// released.
	/// </summary>
	public static int StartLineSpeed = 16;

	int travelAngle = 0;
	public GameObject thatLineGO;
	public GameObject thatLineHeadGO;
	int currentLineIndex = 0;
	int currentLineHeadIndex = 0;
	Vector3 currentPosition = Vector3.zero;
	Vector3 futureVector = Vector3.zero;
	MeshFilter lineMeshFilter;
	Mesh lineMesh;
	/// <summary>
	/// Holds 100 frames of 12 vertices; indices is the identity, so each three consecutive vertices
	/// form one triangle.
	/// </summary>
	Vector3[] lineVerts = new Vector3[1200];
	int[] indices = new int[1200];
	MeshFilter lineHeadMeshFilter;
	Mesh lineHeadMesh;
	Vector3[] lineHeadVerts = new Vector3[12];
	int[] headIndices = new int[12];
	ThatMainGame thatMainGame;
	public Color lineColorTarget = Color.white;
	public Color lineColor = Color.white;

	bool isDash = false;
	/// <summary>
	/// Counts UpdateLineMesh calls since StartGame; at 0 the nodes are not yet valid, so no
	/// vertices are emitted.
	/// </summary>
	int loopCount = 0;
	int LineSpeed = StartLineSpeed;
	bool lastTouchBottom = false;
	/// <summary>
	/// Reset to 0 on each StayInBound call, so it only reports contact made in the current frame.
	/// </summary>
	public static int WallTouchState = 0;
	// 0: from nowhere, 1: top, 2: bottom

	Vector3 node0 = Vector3.zero;
	/// <summary>
	/// node0, node1 and node2 keep the previous frame's apex and two back corners so the new
	/// segment can be joined to them.
	/// </summary>
	Vector3 node1 = Vector3.zero;
	Vector3 node2 = Vector3.zero;

	bool ent = false;
	bool turnRight = false;
	bool turnLeft = false;
	bool inputHeld = false;
	bool fallable = false;
	int prevTravelAngle = 0;

	Vector3 turnLeftCenter = Vector3.zero;
	Vector3 turnRightCenter = Vector3.zero;
	bool copyLeft = false;
	bool copyRight = false;
	/// <summary>
	/// Input decision for this frame; inputHeld latches it for StayInBound and is only cleared once
	/// fallable is set.
	/// </summary>
	bool datInputHeld = false;

	/// <summary>
	/// Must run before any other method, because every update writes into these meshes.
	/// </summary>
	public void MyStart()
	{
		thatMainGame = GetComponent<ThatMainGame>();

		for ( int i = 0; i < indices.Length; ++i)
		{
			indices[i] = i;
		}

		for ( int i = 0; i < lineVerts.Length; ++i)
		{
			lineVerts[i] = Vector3.zero;
		}

		for ( int i = 0; i < headIndices.Length; ++i)
		{
			headIndices[i] = i;
		}

		for ( int i = 0; i < lineHeadVerts.Length; ++i)
		{
			lineHeadVerts[i] = Vector3.zero;
		}

		lineMesh = new Mesh();
		lineMeshFilter = thatLineGO.GetComponent<MeshFilter>();
		lineMeshFilter.mesh = lineMesh;

		lineHeadMesh = new Mesh();
		lineHeadMeshFilter = thatLineHeadGO.GetComponent<MeshFilter>();
		lineHeadMeshFilter.mesh = lineHeadMesh;
	}

	/// <summary>
	/// Fills both buffers with the start point, so the old trail collapses to zero-area triangles.
	/// </summary>
	public void StartGame( Vector3 startPosition)
	{
		datInputHeld = false;
		futureVector = Vector3.zero;

		currentPosition = startPosition;

		for ( int i = 0; i < lineVerts.Length; ++i)
		{
			lineVerts[i] = startPosition;
		}

		for ( int i = 0; i < lineHeadVerts.Length; ++i)
		{
			lineHeadVerts[i] = startPosition;
		}

		node0 = currentPosition;
		node1 = currentPosition;
		node2 = currentPosition;

		turnLeftCenter = currentPosition;
		turnRightCenter = currentPosition;

		fallable = false;
		turnRight = false;
		turnLeft = false;
		inputHeld = false;
		loopCount = 0;
		travelAngle = 0;
		prevTravelAngle = 0;
	}

	public void MenuUpdate()
	{
		UpdateLineVertexs();
		UpdateLineMesh();

		// Renderer.material returns a per-renderer instance, so this color affects only this line.
		MeshRenderer mr = thatLineGO.GetComponent<MeshRenderer>();
		mr.material.SetColor("_ThatColor", lineColor);
		MeshRenderer mrh = thatLineHeadGO.GetComponent<MeshRenderer>();
		mrh.material.SetColor("_ThatColor", lineColor);
	}

	public void GameUpdate()
	{
		UpdateInput();
		UpdateLineVertexs();
		UpdateLineMesh();

		MeshRenderer mr = thatLineGO.GetComponent<MeshRenderer>();
		mr.material.SetColor("_ThatColor", lineColor);
		MeshRenderer mrh = thatLineHeadGO.GetComponent<MeshRenderer>();
		mrh.material.SetColor("_ThatColor", lineColor);
	}

	public void DeadUpdate()
	{
		MeshRenderer mr = thatLineGO.GetComponent<MeshRenderer>();
		mr.material.SetColor("_ThatColor", lineColor);
		MeshRenderer mrh = thatLineHeadGO.GetComponent<MeshRenderer>();
		mrh.material.SetColor("_ThatColor", lineColor);
	}

	public Vector3 GetCurrentPosition()
	{
		return currentPosition;
	}

	/// <summary>
	/// futureVector is a unit vector, so percentage is a distance: 0.5 means half a unit ahead.
	/// </summary>
	public Vector3 GetFuturePosition( float percentage)
	{
		return currentPosition + futureVector * percentage;
	}

	/// <summary>
	/// The top is only checked while input is held (rising) and the bottom only while it is
	/// released, so the line can always move away from a wall. A turn flag is raised only on first
	/// contact: while riding a wall prevTravelAngle is 0, so the flags stay cleared.
	/// </summary>
	bool StayInBound( float maxY)
	{
		WallTouchState = 0;
		bool ret = false;
		if ( currentPosition.y >= maxY)
		{
			if ( inputHeld)
			{
				turnRight = false;
				turnLeft = false;
				if ( travelAngle != 0 && prevTravelAngle != 0)
				{
					turnRight = true;
				}
				prevTravelAngle = travelAngle;
				travelAngle = 0;
				ret = true;
				lastTouchBottom = false;
				WallTouchState = 1;
			}
		}
		if ( currentPosition.y <= -maxY) 
		{
			if ( !inputHeld)
			{
				turnRight = false;
				turnLeft = false;
				if ( travelAngle != 0 && prevTravelAngle != 0)
				{
					turnLeft = true;
				}
				prevTravelAngle = travelAngle;
				travelAngle = 0;
				ret = true;
				lastTouchBottom = true;
				WallTouchState = 2;
			}
		}
		return ret;
	}

	void UpdateLineVertexs()
	{
		isDash = ThatDataManager.IsDashLine;

		// triangle height: A_len_sqrt3 / 2
		// triangle side: A_len
		// A_len: X / sin( Y * degree)
		float degree = Mathf.Deg2Rad;
		float startX = 0.15f;
		float startY = 20.0f;
		if ( isDash)
		{
			startX = 0.04f;
			startY = 15.0f;
		}
		// 0.15 / sin 20° ≈ 0.44, so a back corner sits 0.15 to the side of the apex; in dash mode
		// 0.04 / sin 15° ≈ 0.15.
		float A_len = startX / Mathf.Sin( startY * degree);

		Vector3 prev = currentPosition;

		Vector3 direction = Vector3.right;

		// Y bound
		float yBound = 3.75f;
		if ( isDash)
		{
			yBound = 3.8f;
		}
		bool boundReached = StayInBound( yBound);

		float thisLineSpeed = LineSpeed;
		if ( travelAngle == 0)
		{
			// Horizontal travel uses about 0.52 of the speed: 16 gives about 8.3.
			thisLineSpeed *= Mathf.Sqrt( 3.0f) / 4.0f * 1.2f;
		}

		direction = Quaternion.AngleAxis( travelAngle, -Vector3.forward) * direction;
		currentPosition += direction * thisLineSpeed * Time.deltaTime;

		// Scales the step back so y lands exactly on the bound: prev y 3.7, new 3.9, bound 3.75
		// gives a rate of 0.25 of the step.
		if ( currentPosition.y > yBound) 
		{
			float originLen = currentPosition.y - prev.y;
			float movableLen = yBound - prev.y;
			float originLenRate = movableLen / originLen;

			Vector3 adjPosition = prev + (currentPosition - prev) * originLenRate;
			Vector3 dif = adjPosition - currentPosition;
			currentPosition += dif;
			currentPosition.y = yBound;
		}
		if ( currentPosition.y < -yBound) 
		{
			float originLen = currentPosition.y - prev.y;
			float movableLen = -yBound - prev.y;
			float originLenRate = movableLen / originLen;

			Vector3 adjPosition = prev + (currentPosition - prev) * originLenRate;
			Vector3 dif = adjPosition - currentPosition;
			currentPosition += dif;
			currentPosition.y = -yBound;
		}

		futureVector = direction.normalized;

		// Vector3.Angle returns at most 180, so angleW is the interior angle of the corner and
		// angleH its reflex complement: going from 60 to -60 gives 60 and 300.
		Vector3 vecInfo0 = -(Quaternion.AngleAxis( prevTravelAngle, -Vector3.forward) * Vector3.right);
		Vector3 vecInfo1 = Quaternion.AngleAxis( travelAngle, -Vector3.forward) * Vector3.right;
		float angleWH = Vector3.Angle( vecInfo0, vecInfo1);
		float angleW = angleWH < 180 ? angleWH : 360 - angleWH;
		float angleH = angleWH >= 180 ? angleWH : 360 - angleWH;

		Vector3 result0 = currentPosition;
		// Rotating the heading by ±(180 - startY) points the corners backward; their side offset
		// is A_len·sin(startY) = startX.
		Vector3 result1 = currentPosition + Quaternion.AngleAxis(-180.0f + startY, -Vector3.forward) * direction * A_len;
		Vector3 result2 = currentPosition + Quaternion.AngleAxis(180.0f - startY, -Vector3.forward) * direction * A_len;

		bool copyFlag = false;
		if ( !isDash)
		{
			if ( turnLeft)
			{
				float halfLeftLineAngle = angleW * 0.5f;
				float halfRightLineAngle = angleH * 0.5f;
				Vector3 leftLineVector = (Quaternion.AngleAxis( -halfLeftLineAngle, -Vector3.forward) * direction).normalized;
				Vector3 rightLineVector = (Quaternion.AngleAxis( halfRightLineAngle, -Vector3.forward) * direction).normalized;

				// Moves each side point along the corner's bisector so the edges keep a half-width
				// of startX: for a half angle of 30, 0.15 / 0.5 = 0.3.
				turnLeftCenter = prev + leftLineVector * startX / Mathf.Sin( halfLeftLineAngle * degree);
				turnRightCenter = prev + rightLineVector * startX / Mathf.Cos( (halfRightLineAngle - 90.0f) * degree);

				turnLeft = false;
				result1 = turnLeftCenter;
				result2 = turnRightCenter;
				copyLeft = true;
				copyRight = true;
				copyFlag = true;
			}
			if ( turnRight)
			{
				float halfLeftLineAngle = angleH * 0.5f;
				float halfRightLineAngle = angleW * 0.5f;
				Vector3 leftLineVector = (Quaternion.AngleAxis( -halfLeftLineAngle, -Vector3.forward) * direction).normalized;
				Vector3 rightLineVector = (Quaternion.AngleAxis( halfRightLineAngle, -Vector3.forward) * direction).normalized;

				turnLeftCenter = prev + leftLineVector * startX / Mathf.Cos( (halfLeftLineAngle - 90.0f) * degree);
				turnRightCenter = prev + rightLineVector * startX / Mathf.Sin( halfRightLineAngle * degree);

				turnRight = false;
				result1 = turnLeftCenter;
				result2 = turnRightCenter;
				copyLeft = true;
				copyRight = true;
				copyFlag = true;
			}
			// A dot product below zero means the new side point is still behind the turn center,
			// so the previous node is reused until it passes.
			if ( copyLeft && !copyFlag)
			{
				Vector3 thisVector = result1 - turnLeftCenter;
				thisVector.Normalize();
				if ( Vector3.Dot( thisVector, direction) < 0)
				{
					result1 = node1;
				}
				else
				{
					copyLeft = false;
				}
			}
			if ( copyRight && !copyFlag)
			{
				Vector3 thisVector = result2 - turnRightCenter;
				thisVector.Normalize();
				if ( Vector3.Dot( thisVector, direction) < 0)
				{
					result2 = node2;
				}
				else
				{
					copyRight = false;
				}
			}
		}

		if ( isDash)
		{
			// With both nodes at the apex, this frame's triangles form a chevron from the previous
			// apex rather than a joined band, and the corner offsets are tripled.
			node1 = result0;
			node2 = result0;
			result1 += (result1 - result0) * 2;
			result2 += (result2 - result0) * 2;
		}

		// Four triangles fan around node0 to join last frame's shape with this one.
		if ( loopCount > 0)
		{
			lineVerts[currentLineIndex++] = node0;
			lineVerts[currentLineIndex++] = node1;
			lineVerts[currentLineIndex++] = result1;

			lineVerts[currentLineIndex++] = node0;
			lineVerts[currentLineIndex++] = result1;
			lineVerts[currentLineIndex++] = result0;

			lineVerts[currentLineIndex++] = node0;
			lineVerts[currentLineIndex++] = result0;
			lineVerts[currentLineIndex++] = result2;

			lineVerts[currentLineIndex++] = node0;
			lineVerts[currentLineIndex++] = result2;
			lineVerts[currentLineIndex++] = node2;

			// Since 1200 is a multiple of 12 the index reaches exactly the end, and the oldest
			// segments are then overwritten.
			if ( currentLineIndex >= lineVerts.Length)
			{
				currentLineIndex = 0;
			}

			if ( currentLineHeadIndex >= lineHeadVerts.Length)
			{
				currentLineHeadIndex = 0;
			}
		}

		node0 = result0;
		node1 = result1;
		node2 = result2;

		ent = !ent;
	}

	void UpdateLineMesh()
	{
		// update vert
		lineMesh.Clear();
		// Clear runs first so the vertex array can be replaced before the triangles are set.
		lineMesh.vertices = lineVerts;
		lineMesh.SetTriangles( indices, 0);
		lineMesh.Optimize();

		lineHeadMesh.Clear();
		lineHeadMesh.vertices = lineHeadVerts;
		lineHeadMesh.SetTriangles( headIndices, 0);
		lineHeadMesh.Optimize();

		++loopCount;
	}

	public void UpdateInput()
	{
		// Taken before input changes travelAngle, so the turn flags below fire only on the frame
		// the heading changes.
		prevTravelAngle = travelAngle;	

		if ( Input.GetKey( KeyCode.A)) 
		{
			TriangleAnimation ta = null;
			// Samples eight points ahead along the heading; a hit on a top piece releases, any
			// other hit holds. With no hit, datInputHeld keeps its previous value.
			if ( thatMainGame.CheckCollision( GetFuturePosition( 0.01f), ref ta) ||
					thatMainGame.CheckCollision( GetFuturePosition( 0.03f), ref ta) ||
					thatMainGame.CheckCollision( GetFuturePosition( 0.05f), ref ta) ||
					thatMainGame.CheckCollision( GetFuturePosition( 0.07f), ref ta) ||
					thatMainGame.CheckCollision( GetFuturePosition( 0.1f), ref ta) ||
					thatMainGame.CheckCollision( GetFuturePosition( 0.3f), ref ta) ||
					thatMainGame.CheckCollision( GetFuturePosition( 0.5f), ref ta) ||
					thatMainGame.CheckCollision( GetFuturePosition( 0.7f), ref ta)
			  )
			{
				if ( ta.IsTop)
				{
					datInputHeld = false;
					fallable = true;
				}
				else
				{
					datInputHeld = true;
				}
			}
		}
		else if ( (Input.GetMouseButton( 0) && !thatMainGame.startDisableInput))
		{
			datInputHeld = true;
		}
		else
		{
			datInputHeld = false;
		}

		// fallable stays false until the first press, so the line runs flat from StartGame until
		// then.
		if ( datInputHeld)
		{
			inputHeld = true;
			fallable = true;
			travelAngle = -60;

			turnLeft = !( travelAngle == prevTravelAngle);
		}
		else
		{
			if ( fallable)
			{
				inputHeld = false;
				travelAngle = 60;

				turnRight = !( travelAngle == prevTravelAngle);
			}
		}

		// Holding E or J slows the line to 6.
		if ( Input.GetKey( KeyCode.E) || Input.GetKey( KeyCode.J))
		{
			LineSpeed = 6;
		}
		else
		{
			LineSpeed = StartLineSpeed;
		}
	}
}
