using UnityEngine;

public class ThatMenuScript : MonoBehaviour
{
	// reads the saved store items and options, so that the menu opens with them
	public void MyStart()
	{
		ThatDataManager.IAP_Is20SongUnlock = PlayerPrefs.GetInt( "IAP_Is20SongUnlock") == 1;
		ThatDataManager.IAP_IsReverseColor = PlayerPrefs.GetInt( "IAP_IsReverseColor") == 1;
		ThatDataManager.IAP_IsDashLine = PlayerPrefs.GetInt( "IAP_IsDashLine") == 1;
		ThatDataManager.Is20SongUnlock = PlayerPrefs.GetInt( "Is20SongUnlock") == 1;
		ThatDataManager.IsReverseColor = PlayerPrefs.GetInt( "IsReverseColor") == 1;
		ThatDataManager.IsDashLine = PlayerPrefs.GetInt( "IsDashLine") == 1;
	}
}
