using System;
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.Purchasing;

#pragma warning disable 0618

public class IAPController : Singleton<IAPController>, IStoreListener
{
	[Header("Hint: Leave this blank for local testing.")]
	[Header("Hint: Type in your remote product info URL here.")]
	public string remoteProductInfoURL;

	[Header("Hint: Path is relative to the Resources folder.")]
	public string localIAPDatabasePath;

	private IStoreController controller;
	private IExtensionProvider extensions;
	private System.Action _onInitializeSuccess;
	private System.Action<InitializationFailureReason> _onInitializeFail;
	private System.Action<string> _onPurchaseSuccess;
	private System.Action<PurchaseFailureReason> _onPurchaseFail;
	private System.Action _onRestorePurchasesInitiated;
	private System.Action _onRestoreTransactionSuccess;
	private System.Action _onRestoreTransactionFail;

	#region Public Events
	public event System.Action OnInitializeSuccess { add { _onInitializeSuccess -= value; _onInitializeSuccess += value; } remove { _onInitializeSuccess -= value; } }
	public event System.Action<InitializationFailureReason> OnInitializeFail { add { _onInitializeFail -= value; _onInitializeFail += value; } remove { _onInitializeFail -= value; } }

	/// <summary>
	/// Event when in app purchase is successful.
	/// Action<string> - product identifier on purchase completion 
	/// </summary>
	public event System.Action<string> OnPurchaseSuccess { add { _onPurchaseSuccess -= value; _onPurchaseSuccess += value; } remove { _onPurchaseSuccess -= value; } }

	/// <summary>
	/// Event when in app purchase fails.
	/// Action<PurchaseFailureReason> - reason of failure 
	/// </summary>
	public event System.Action<PurchaseFailureReason> OnPurchaseFail { add { _onPurchaseFail -= value; _onPurchaseFail += value; } remove { _onPurchaseFail -= value; } }

	/// <summary>
	/// Event when retoration of purchases is initiated.
	/// </summary>
	public event System.Action OnRestorePurchasesInitiated { add { _onRestorePurchasesInitiated -= value; _onRestorePurchasesInitiated += value; } remove { _onRestorePurchasesInitiated -= value; } }

	/// <summary>
	/// Event when restoration of purchases is successful.
	/// </summary>
	public event System.Action OnRestoreTransactionSuccess { add { _onRestoreTransactionSuccess -= value; _onRestoreTransactionSuccess += value; } remove { _onRestoreTransactionSuccess -= value; } }

	/// <summary>
	/// Event when restoration of purchases fails.
	/// </summary>
	public event System.Action OnRestoreTransactionFail { add { _onRestoreTransactionFail -= value; _onRestoreTransactionFail += value; } remove { _onRestoreTransactionFail -= value; } }
	#endregion

	private ConfigurationBuilder builder;

	public void InitializePurchasingSystem()
	{
		StartCoroutine(Initialize());
	}

	private IEnumerator Initialize()
	{
		// If we have already connected to Purchasing ...
		if (IsInitialized())
		{
			// ... we are done here.
			yield break;
		}

		// Create a builder, first passing in a suite of Unity provided stores.
		builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// [MICROSOFT] Set this value to TRUE to enable Microsoft IAP simulator for local testing.
		// Otherwise, leave it set to FALSE.
		builder.Configure<IMicrosoftConfiguration>().useMockBillingSystem = false;

		// Check if we have to look for product info defined remotely, otherwise use the local IAP database
		if (string.IsNullOrEmpty(remoteProductInfoURL))
		{
			IAPDatabase database = Resources.Load(localIAPDatabasePath) as IAPDatabase;

			foreach (IAPModel menu in database.localProductInfo)
			{
				builder.AddProduct(menu.productName, menu.productType, new IDs
				{
					// This is the ID that the store sees, so keep it consistent across platforms
					{ menu.googlePlayStoreID, GooglePlay.Name },

					// Definition of ID that Apple App Store sees
					{ menu.appleAppStoreID, AppleAppStore.Name },

					// Definition of ID that Microsoft store sees
					{ menu.windowsStoreID, WinRT.Name }

					// Add similar stores as above like Samsung Galaxy Store, Amazon Windows Store, etc...
				});
			}
		}
		else
		{
			var www = new WWW(remoteProductInfoURL);

			yield return www;

			JsonData productInfo = null;

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogFormat("Unable to retrieve IAP products metadata, Error: {0}", www.error);
				yield break;
			}
			else
			{
				productInfo = JsonMapper.ToObject(www.text);
			}

			var products = productInfo["Products"];

			foreach (string p in products.Keys)
			{
				string productType = (string)products[p]["type"];
				ProductType type = ProductType.NonConsumable;

				if (productType == "non-consumable")
					type = ProductType.NonConsumable;
				else if (productType == "consumable")
					type = ProductType.Consumable;
				else if (productType == "subscription")
					type = ProductType.Subscription;
				else
					continue;

				builder.AddProduct(p, type, new IDs
				{
					// This is the ID that the store sees, so keep it consistent across platforms
					{ (string)products[p]["googlePlayStoreID"], GooglePlay.Name },

					// Definition of ID that Apple App Store sees
					{ (string)products[p]["appleAppStoreID"], AppleAppStore.Name },

					// Definition of ID that Microsoft store sees
					{ (string)products[p]["appleAppStoreID"], WinRT.Name }

					// Add similar stores as above like Samsung Galaxy Store, Amazon Windows Store, etc...
				});
			}

		}

		// Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
		// and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);

		yield return null;
	}

	// Returns the current initialized state of Unity IAP
	public bool IsInitialized()
	{
		// Only say we are initialized if both the Purchasing references are set.
		return controller != null && extensions != null;
	}

	#region IStoreListener methods

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Purchasing has succeeded initializing.
		this.controller = controller;
		this.extensions = extensions;

		if (_onInitializeSuccess != null)
		{
			_onInitializeSuccess();
		}
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// Purchasing has failed to initialize
		if (_onInitializeFail != null)
		{
			_onInitializeFail(error);
		}
	}

	public void OnPurchaseFailed(UnityEngine.Purchasing.Product i, PurchaseFailureReason p)
	{
		// A purchase failed. List of failure reasons can be seen here:
		// https://docs.unity3d.com/ScriptReference/Purchasing.PurchaseFailureReason.html

		if (_onPurchaseFail != null)
		{
			_onPurchaseFail(p);
		}
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// A product has been purchased by this user.
		if (_onPurchaseSuccess != null)
		{
			_onPurchaseSuccess(args.purchasedProduct.definition.id);
		}

		// We return Complete, informing IAP that the processing on our side is done and the transaction can be closed.
		// Return Pending, if the product is not fully processed yet i.g server-validation is needed
		// To indicate that we did not handle the transaction, return Pending.
		return PurchaseProcessingResult.Complete;
	}

	#endregion

	#region Public Methods

	private void BuyProductWithID(string productId)
	{
		// Only purchase if the IAP service has been initialized
		if (IsInitialized())
		{
			// ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
			UnityEngine.Purchasing.Product product = controller.products.WithID(productId);

			// If the look up found a product for this device's store and that product is ready to be sold
			if (product != null && product.availableToPurchase)
			{
				// Buy the product by initiating purchase with the corresponding product ID.
				controller.InitiatePurchase(product);
			}
		}
	}

	/// <summary>
	/// Asks the store for the purchases made before; each one found comes back through
	/// ProcessPurchase, then the restore events tell how it ended.
	/// </summary>
	public void RestorePurchases()
	{
		if (!IsInitialized())
		{
			if (_onRestoreTransactionFail != null)
			{
				_onRestoreTransactionFail();
			}
			return;
		}

		if (_onRestorePurchasesInitiated != null)
		{
			_onRestorePurchasesInitiated();
		}

		extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
		{
			if (result && _onRestoreTransactionSuccess != null)
			{
				_onRestoreTransactionSuccess();
			}
			else if (!result && _onRestoreTransactionFail != null)
			{
				_onRestoreTransactionFail();
			}
		});
	}

	public void OnPurchaseClicked(string productID)
	{
		BuyProductWithID(productID);
	}

	public ProductCollection GetProducts()
	{
		return controller.products;
	}

	public string GetProductPrice(string productID)
	{
		if (IsInitialized())
		{
			return controller.products.WithID(productID).metadata.localizedPriceString;
		}

		return null;
	}

	#endregion
}
