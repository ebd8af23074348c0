/*
 * Connects the game to Unity IAP for five products and turns store callbacks into game rewards and
 * saved flags. Start records the instance in purchaserObject and starts initialisation once,
 * because the store controller and extension provider are static and outlive the component.
 * OnInitialized stores them, caches the localized prices and currency code as strings, saves a
 * JKPlayerPrefs flag for each non-consumable that has a receipt, and sets pricesGotten.
 * BuyProductID only begins a purchase; the result comes later through ProcessPurchase or
 * OnPurchaseFailed, and both reset ShopController.isBuying.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener 
{
	/// <summary>
	/// Internal product ids, used both to register the products and to match them in
	/// ProcessPurchase.
	/// </summary>
	public static string	kProductSmallPackBombs	= "small_pack_helmets";
	public static string	kProductBigPackBombs	= "big_pack_helmets";
	public static string	kProductUnlimitedHelmets 	= "unlimited_helmets";
	public static string	kProductUnlockAllWorlds	= "unlock_all_worlds";
	public static string 	kProductAdsRemoving = "ads_removing";

	public static Purchaser purchaserObject;

	/// <summary>
	/// Static, so a later Purchaser sees an earlier initialisation and Start skips
	/// InitializePurchasing.
	/// </summary>
	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;

	/// <summary>
	/// Empty until OnInitialized fills them; pricesGotten tells callers when they are set.
	/// </summary>
	public string smallPackPrice = string.Empty;
	public string bigPackPrice = string.Empty;
	public string unlimitedBombsPrice = string.Empty;
	public string unlockAllWorldsPrice = string.Empty;
	public string adsRemovingPrice = string.Empty;
	public string currencySTR = string.Empty;

	public static bool pricesGotten = false;

	void Start() 
	{
		purchaserObject = this;
	    if (m_StoreController == null)
	    {
	        InitializePurchasing();
	    }
	}

	public void InitializePurchasing() 
	{
		if (IsInitialized())
		{
			Debug.Log("Already initialized IAP");
			return;
		}

		Debug.Log("Trying init IAP");

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Each product maps its internal id to a store-specific id from MainFile under
        // MainFile.Instance.IAPStoreName; the two packs are consumable, the rest are
        // non-consumable.
        builder.AddProduct(kProductSmallPackBombs, ProductType.Consumable, new IDs() {
			{ MainFile.Instance.smallHelmetsPackIAP, MainFile.Instance.IAPStoreName }
		});

        builder.AddProduct(kProductBigPackBombs, ProductType.Consumable, new IDs() {
			{ MainFile.Instance.bigHelmetsPackIAP, MainFile.Instance.IAPStoreName }
		});

        builder.AddProduct(kProductUnlimitedHelmets, ProductType.NonConsumable, new IDs() {
			{ MainFile.Instance.unlimitedHelmetsIAP, MainFile.Instance.IAPStoreName }
		});

        builder.AddProduct(kProductUnlockAllWorlds, ProductType.NonConsumable, new IDs() {
			{ MainFile.Instance.unlockAllWorldsIAP, MainFile.Instance.IAPStoreName }
		});

        builder.AddProduct(kProductAdsRemoving, ProductType.NonConsumable, new IDs() {
			{ MainFile.Instance.removeAdsIAP, MainFile.Instance.IAPStoreName }
		});

        UnityPurchasing.Initialize(this, builder);
	}

	public bool IsInitialized()
	{
		// Both references come from OnInitialized together, so both being set means initialisation
		// succeeded.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	public void BuyProductID(string productId)
	{
		try{
			// On a missing or unavailable product, or when not initialised, it only logs, and no
			// callback follows to reset ShopController.isBuying.
			if (IsInitialized())
			{
				Product product = m_StoreController.products.WithID(productId);

				if (product != null && product.availableToPurchase)
				{
					Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
					m_StoreController.InitiatePurchase(product);
				}
				else
				{
					Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				}
			}
			else
			{
				Debug.Log("BuyProductID FAIL. Not initialized.");
			}
		}
		catch(Exception e)
		{
			Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
		}
    }
		
	public void RestorePurchases()
	{
		if (!IsInitialized())
		{
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		// Restoring is only requested on iPhone and macOS; the restored products arrive again
		// through ProcessPurchase.
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log("RestorePurchases started ...");
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions((result) => {
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		else
		{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("OnInitialized: PASS");

		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;

		// The currency code is read from the small pack only and used for every price.
		currencySTR = controller.products.WithID(kProductSmallPackBombs).metadata.isoCurrencyCode;

		smallPackPrice = controller.products.WithID(kProductSmallPackBombs).metadata.localizedPriceString.ToString();
		bigPackPrice = controller.products.WithID(kProductBigPackBombs).metadata.localizedPriceString.ToString();
		unlimitedBombsPrice = controller.products.WithID(kProductUnlimitedHelmets).metadata.localizedPriceString.ToString();
		unlockAllWorldsPrice = controller.products.WithID(kProductUnlockAllWorlds).metadata.localizedPriceString.ToString();

		// A receipt on kProductUnlimitedHelmets sets "SYSTEM_ERASE_FUNCTION_VERSION_2", the flag
		// RewardedVideoButton.UpdateButton checks to hide itself.
		Product p = controller.products.WithID(kProductUnlimitedHelmets);
		if(p != null)
			if(p.hasReceipt)
				JKPlayerPrefs.Instance.SetBool("SYSTEM_ERASE_FUNCTION_VERSION_2", true);

		p = controller.products.WithID(kProductUnlockAllWorlds);
		if(p != null)
			if(p.hasReceipt)
				JKPlayerPrefs.Instance.SetBool("SYSTEM_ERASE_FUNCTION_CRITICAL_3", true);
		
		// Without ads, the ad-removal price stays empty and its receipt is not checked.
		if(MainFile.Instance.withAd)
		{
			adsRemovingPrice = controller.products.WithID(kProductAdsRemoving).metadata.localizedPriceString.ToString();
			p = controller.products.WithID(kProductAdsRemoving);
			if(p != null)
				if(p.hasReceipt)
					JKPlayerPrefs.Instance.SetBool("SYSTEM_ERASE_FUNCTION_INTEL_41", true);
		}

		// Saved once after all receipt flags are written.
		JKPlayerPrefs.Instance.Save();

		pricesGotten = true;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);

		// Also leaves the static controller null, so a later Purchaser's Start will try to
		// initialise again.
		pricesGotten = false;
	}
		
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) 
	{
		// Ordinal comparison: the id must match the constant exactly, including case.
		if (String.Equals(args.purchasedProduct.definition.id, kProductSmallPackBombs, StringComparison.Ordinal)) {
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			GameManager.Instance.SmallPackBought();
		}
		else if (String.Equals(args.purchasedProduct.definition.id, kProductBigPackBombs, StringComparison.Ordinal)) {
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			GameManager.Instance.BigPackBought();
		}
		else if (String.Equals(args.purchasedProduct.definition.id, kProductUnlimitedHelmets, StringComparison.Ordinal)) {
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			GameManager.Instance.UnlimitedHelmetsBought();
		}
		else if (String.Equals(args.purchasedProduct.definition.id, kProductUnlockAllWorlds, StringComparison.Ordinal)) {
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			GameManager.Instance.UnlockAllWorldsBought();
		}
		else if (String.Equals(args.purchasedProduct.definition.id, kProductAdsRemoving, StringComparison.Ordinal)) {
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			GameManager.Instance.RemoveAdsBought();
		}
		else{
			Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}
        // Runs for unknown products too, so the shop is unlocked and refreshed after any
        // ProcessPurchase callback.
        ShopController.isBuying = false;

        if(ShopController.Instance)
            ShopController.Instance.UpdateShop();

		// Complete tells Unity IAP the purchase is finished, so it is not delivered again.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		if (product != null)
		{
			Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		}
		else
		{
			Debug.Log("OnPurchaseFailed: Product is null");
		}

        ShopController.isBuying = false;
	}
}
