/*
 * Runs the shop screen. Init puts every purchase button into the waiting state, then UpdateShop
 * makes each one active with a store price or sold out, based on player prefs and on whether
 * Purchaser is initialized. UpdateShop is also registered as a notification callback, so it runs
 * again on later notifications. The buy handlers share a static isBuying flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopController : MonoBehaviour {
	
	public static ShopController Instance = null;
	public RectTransform unlockAllWorldsRect = null, restorePurchasesRect = null, androidUnlockButtonPosition = null;
	public Text currentHelmets;
	public static bool isBuying = false;
	public ShopButtonController smallPackButton, bigPackButton, unlimitedHelmetsButton, unlockAllWorldsButton;

	public void Init() {
		Instance = this;

		// On Android the restore button is hidden and the unlock-all button takes the anchored
		// position of androidUnlockButtonPosition.
		if (Application.platform == RuntimePlatform.Android) {
			restorePurchasesRect.gameObject.SetActive(false);
			unlockAllWorldsRect.anchoredPosition = androidUnlockButtonPosition.anchoredPosition;
		}
		CloudController.Instance.HandleCloudHelmetsSync(false);

		// UpdateShop makes a price button active only once Purchaser reports it is initialized, so
		// until then these buttons stay waiting.
		smallPackButton.MakeButtonWaiting();
		bigPackButton.MakeButtonWaiting();
		unlimitedHelmetsButton.MakeButtonWaiting();
		unlockAllWorldsButton.MakeButtonWaiting();

		UpdateShop();

		if (!Purchaser.purchaserObject.IsInitialized()) {
			Purchaser.purchaserObject.InitializePurchasing();
		}
		NotificationCenter.getI.addCallback(Constants.UPDATE_GLOBAL_TIME_COUNTER_NOTIFY, new NotificationCenter.callback(UpdateShop));
	}

	/// <summary>
	/// The sender parameter is not read; it only lets this method fit the NotificationCenter
	/// callback.
	/// </summary>
	public void UpdateShop(object sender = null) {
		if (JKPlayerPrefs.Instance.GetBool("SYSTEM_ERASE_FUNCTION_VERSION_2")) {
			currentHelmets.text = LocalizationController.Instance.GetLocalizedString("_loc_shopYouHaveUnlimitedHelmets").text;
			unlimitedHelmetsButton.MakeButtonSoldOut();
			smallPackButton.MakeButtonSoldOut();
			bigPackButton.MakeButtonSoldOut();
		} else {
			// The label is the localized _loc_shopCurrent text, two spaces, then the
			// SYSTEM_ERASE_FUNCTION int pref, so a stored 3 ends the label with "  3".
			currentHelmets.text = LocalizationController.Instance.GetLocalizedString("_loc_shopCurrent").text + "  " + JKPlayerPrefs.Instance.GetInt("SYSTEM_ERASE_FUNCTION").ToString();
			if (Purchaser.purchaserObject.IsInitialized()) {
				smallPackButton.MakeButtonActive(Purchaser.purchaserObject.smallPackPrice);
				bigPackButton.MakeButtonActive(Purchaser.purchaserObject.bigPackPrice);
				unlimitedHelmetsButton.MakeButtonActive(Purchaser.purchaserObject.unlimitedBombsPrice);
			}
		}
		// Unlock-all is decided apart from the helmet buttons: sold out when its pref is set or
		// every room is open, otherwise active only once Purchaser is initialized.
		if (JKPlayerPrefs.Instance.GetBool("SYSTEM_ERASE_FUNCTION_CRITICAL_3") || JKUtils.IsAllRoomsOpened()) {
			unlockAllWorldsButton.MakeButtonSoldOut();
		} else if (Purchaser.purchaserObject.IsInitialized()) {
			unlockAllWorldsButton.MakeButtonActive(Purchaser.purchaserObject.unlockAllWorldsPrice);
		}
	}

	public void SmallPackBuyHandler() {
		// isBuying is static and is set before the store call, so while it is true any buy or
		// restore tap returns at once and only one store request is started.
		if (isBuying) { return; }
		SoundManager.Instance.PlaySound("anyButtonsPressure");
		isBuying = true;
		Purchaser.purchaserObject.BuyProductID(Purchaser.kProductSmallPackBombs);
	}

	public void BigPackBuyHandler() {
		if (isBuying) { return; }
		SoundManager.Instance.PlaySound("anyButtonsPressure");
		isBuying = true;
		Purchaser.purchaserObject.BuyProductID(Purchaser.kProductBigPackBombs);
	}

	public void UnlockAllWotrldsBuyHandler() {
		if (isBuying) { return; }
		SoundManager.Instance.PlaySound("anyButtonsPressure");
		isBuying = true;
		Purchaser.purchaserObject.BuyProductID(Purchaser.kProductUnlockAllWorlds);
	}

	public void UnlimitedHelmetsBuyHandler() {
		if (isBuying) { return; }
		SoundManager.Instance.PlaySound("anyButtonsPressure");
		isBuying = true;
		Purchaser.purchaserObject.BuyProductID(Purchaser.kProductUnlimitedHelmets);
	}

	public void RestorePurchasesHandler() {
		if (isBuying) { return; }
		SoundManager.Instance.PlaySound("anyButtonsPressure");
		isBuying = true;
		Purchaser.purchaserObject.RestorePurchases();
	}

	void OnDestroy() {
		NotificationCenter.getI.removeCallback(Constants.UPDATE_GLOBAL_TIME_COUNTER_NOTIFY, new NotificationCenter.callback(UpdateShop));
		Instance = null;
	}
}
