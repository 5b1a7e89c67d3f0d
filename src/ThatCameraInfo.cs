/*
 * Drives an orthographic camera that trails the position passed to SetPosition, breathing its zoom
 * by the chosen pattern and, during a run, turning it in quarter turns, spinning it slowly and
 * shaking it once the run clock passes the static thresholds. MyStart must run first, since it
 * finds the Camera and records its starting size, and SetMainGame must be called before
 * SetPosition, which asks the game whether a run is on. InitKillCam remembers the last line
 * position; UpdateKillCam then pulls the view toward it and zooms in for one second, and
 * EndKillCam cuts that short.
 */
using UnityEngine;

public class ThatCameraInfo : MonoBehaviour
{
	public enum ThatPattern
	{
		FanOut, FanInFanOut, FanIn, LerpToNormal
	}

	public static bool enableAutoSpin = false;
	public static float switchCameraCooldownInit = 3f;
	public static float switchCameraCooldownOffset = 0.4f;
	public static float timeTillShake = 20f;
	public static float timeTillSpin = 30f;
	/// <summary>
	/// Scales the frame time used for pattern, spin and easing, and the shake size; the kill cam
	/// uses the raw frame time.
	/// </summary>
	public static float dMulti = 1f;

	public ThatPattern currentPattern = ThatPattern.FanIn;
	public GameObject renderCamera;
	public ThatDataManager thatDataManager;
	public ThatHudManager thatHudManager;
	public ThatSoundManager thatSoundManager;

	ThatMainGame thatMainGame;
	Camera thatCamera;
	float normalSize = 5f;
	float patternSize = 5f;
	float patternTime = 0f;
	float angle = 0f;
	float targetAngle = 0f;
	float switchCooldown = 0f;
	float killCamTime = 0f;
	Vector3 linePosition = Vector3.zero;
	Vector3 killCamPosition = Vector3.zero;

	public ThatCameraInfo SetMainGame( ThatMainGame game)
	{
		thatMainGame = game;
		return this;
	}

	public void MyStart()
	{
		thatCamera = GetComponent<Camera>();
		normalSize = thatCamera.orthographicSize;
		Reset();
	}

	public void Reset()
	{
		patternSize = normalSize;
		thatCamera.orthographicSize = normalSize;
		patternTime = angle = targetAngle = killCamTime = 0f;
		// Restarting the cooldown means the first quarter turn of a run comes a full cooldown in.
		switchCooldown = switchCameraCooldownInit;
		transform.rotation = Quaternion.identity;
	}

	// follows the line, plays the pattern, and in a run spins and shakes as the settings say
	public void SetPosition( Vector3 position)
	{
		linePosition = position;
		float deltaTime = Time.deltaTime * dMulti;
		patternTime += deltaTime;
		if ( currentPattern == ThatPattern.FanOut)
		{
			patternSize += deltaTime * 0.3f;
		}
		else if ( currentPattern == ThatPattern.FanIn)
		{
			patternSize -= deltaTime * 0.3f;
		}
		else if ( currentPattern == ThatPattern.FanInFanOut)
		{
			// Summed over frames this is about -0.6·sin(time), so from 5 the size swings between
			// 4.4 and 5.6.
			patternSize -= deltaTime * 0.6f * Mathf.Cos( patternTime);
		}
		else
		{
			patternSize = Mathf.Lerp( patternSize, normalSize, deltaTime * 2f);
		}
		// With a starting size of 5 this keeps 4.25 to 6.25; FanIn at 0.3 a second reaches the
		// floor after 2.5 seconds.
		patternSize = Mathf.Clamp( patternSize, normalSize * 0.85f, normalSize * 1.25f);
		thatCamera.orthographicSize = patternSize;

		Vector3 shake = Vector3.zero;
		if ( thatMainGame.InGame())
		{
			float runTime = thatDataManager.currentTime;
			if ( enableAutoSpin)
			{
				switchCooldown -= deltaTime;
				if ( switchCooldown <= 0f)
				{
					switchCooldown = switchCameraCooldownInit + Random.Range( -switchCameraCooldownOffset, switchCameraCooldownOffset);
					targetAngle += Random.Range( 0, 2) == 0 ? 90f : -90f;
				}
				if ( runTime > timeTillSpin)
				{
					targetAngle += 30f * deltaTime;
				}
				// Eases by 8×frame time of the gap, about 13% per frame at 60 a second, so a
				// quarter turn settles within a fraction of a second.
				angle = Mathf.Lerp( angle, targetAngle, deltaTime * 8f);
			}
			if ( runTime > timeTillShake)
			{
				shake = new Vector3( Random.Range( -0.04f, 0.04f), Random.Range( -0.04f, 0.04f), 0f) * dMulti;
			}
		}
		// The view sits 3 units ahead of the line, fixed at y 0 and z -10.
		transform.position = new Vector3( position.x + 3f, 0f, -10f) + shake;
		transform.rotation = Quaternion.AngleAxis( angle, Vector3.forward);
	}

	public void InitKillCam()
	{
		killCamTime = 1f;
		killCamPosition = linePosition;
	}

	// closes in on the crash and shakes, then eases out
	public void UpdateKillCam()
	{
		if ( killCamTime > 0f)
		{
			killCamTime = Mathf.Max( 0f, killCamTime - Time.deltaTime);
			// Rises from 0 to 1 when half the second is gone and back to 0, e.g. 0.707 a quarter
			// second in.
			float weight = Mathf.Sin( killCamTime * Mathf.PI);
			Vector3 shake = new Vector3( Random.Range( -0.2f, 0.2f), Random.Range( -0.2f, 0.2f), 0f) * killCamTime;
			Vector3 toCrash = killCamPosition - transform.position;
			toCrash.z = 0f;
			// Each call moves this share of the remaining gap to the crash, so its effect builds
			// up over frames.
			transform.position += toCrash * weight + shake;
			// At the peak the view is zoomed to 70% of the pattern size.
			thatCamera.orthographicSize = patternSize * ( 1f - 0.3f * weight);
		}
	}

	public void EndKillCam()
	{
		killCamTime = 0f;
	}
}
