using UnityEngine;

using static WPresage;

public class WHandlerImpl : IADHandler{
	//필수 구현 코드
	public void OnAdNotFound(){
		Debug.Log("onAdNotFound");
		// Sets the shared static flag; the other callbacks only log.
		ThatMainGame.waterfallFromOgury = true;
	}
	
	//선택 구현 코드
	public void OnAdFound(){
		Debug.Log("onAdFound");
	}
	
	//선택 구현 코드
	public void OnAdClosed(){
		Debug.Log("onAdClosed");
	}
}
