using UnityEngine;

public class TriangleAnimation : MonoBehaviour
{
	// how much of its turn a triangle makes each frame
	public static float midTurnRate = 0.15f;

	public bool IsTop = false;
	public bool isSpike = false;
	// 0: background, 1: wall
	public float turn = 0f;

	void Update()
	{
		turn = Mathf.MoveTowards( turn, isSpike ? 1f : 0f, midTurnRate);
	}

	public bool IsWall()
	{
		return turn >= 0.5f;
	}
}
