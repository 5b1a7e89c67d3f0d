using UnityEngine;

public class ThatUtil
{
	public static float ignoreInputDuration = 0f;
	public static int ignoreInputTapDelay = 0;

	public static void SetIgnoreInput( float duration)
	{
		ignoreInputDuration = duration;
	}

	// moves each channel toward the target by rate per second
	public static void LerpColor( ref Color color, Color target, float rate)
	{
		float step = rate * Time.deltaTime;
		color.r = Mathf.MoveTowards( color.r, target.r, step);
		color.g = Mathf.MoveTowards( color.g, target.g, step);
		color.b = Mathf.MoveTowards( color.b, target.b, step);
		color.a = Mathf.MoveTowards( color.a, target.a, step);
	}

	// a random index below length, other than previous when there is a choice
	public static int RandomIndex( int previous, int length)
	{
		int index = Random.Range( 0, length);
		if ( length > 1 && index == previous)
		{
			index = ( index + Random.Range( 1, length)) % length;
		}
		return index;
	}
}
