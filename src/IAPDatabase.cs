using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

[System.Serializable]
public class IAPModel
{
	public ProductType productType;
	public string productName;

	// Definition of ID that Apple App Store sees
	public string appleAppStoreID;

	// This is the ID that the store sees, so keep it consistent across platforms
	public string googlePlayStoreID;

	// Definition of ID that Microsoft store sees
	public string windowsStoreID;

	// Add similar stores as above like Samsung Galaxy Store, Amazon Windows Store, etc...
}

public class IAPDatabase : ScriptableObject
{
	public List<IAPModel> localProductInfo = new List<IAPModel>();
}
