// Stand-in for ScreenshotManager, a device gallery plug-in: there is no renderer, so nothing
// is captured; Save names the file it would save and raises ScreenshotFinishedSaving with it.
using System;
using System.Collections;
using UnityEngine;

public static class ScreenshotManager
{
	public static event Action<string> ScreenshotFinishedSaving;

	public static IEnumerator Save( string fileName, string albumName, bool callback)
	{
		yield return null;
		string path = albumName + "/" + fileName + "_" + PlayerPrefs.GetInt( "img_count") + ".png";
		Debug.Log( "ScreenshotManager.Save " + path + ": nothing captured");
		if ( callback && ScreenshotFinishedSaving != null)
		{
			ScreenshotFinishedSaving( path);
		}
	}
}
