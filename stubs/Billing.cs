// Stand-ins for the billing plug-ins IAP and SmartIAP, which are not rebuilt: the store is
// always unpaid. A purchase ends canceled, a restore finds nothing, and the store holds no hearts.
using UnityEngine;

public class IAP
{
	static IAP instance = new IAP();
	public bool thankYou, failed, canceled;
	bool usingHearts = true;

	public static IAP Instance()
	{
		return instance;
	}

	public void SetIsUsingHearts( bool isUsingHearts)
	{
		usingHearts = isUsingHearts;
	}

	// With hearts switched off a run needs none; with them on, none were bought.
	public bool HasHeart()
	{
		return !usingHearts;
	}

	public void ConsumeHeart()
	{
	}

	public void PurchaseIAP( string sku)
	{
		Debug.Log( "IAP.PurchaseIAP(" + sku + "): canceled, unpaid");
		canceled = true;
	}

	public void RestorePurchases()
	{
		Debug.Log( "IAP.RestorePurchases: nothing to restore");
	}
}

public class SmartIAP
{
	static SmartIAP instance = new SmartIAP();

	public static SmartIAP Instance()
	{
		return instance;
	}

	public void Purchase( string sku)
	{
		Debug.Log( "SmartIAP.Purchase(" + sku + "): canceled, unpaid");
		IAP.Instance().canceled = true;
	}
}
