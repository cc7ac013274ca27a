/*
 * Keeps the player's coin balance and sells coin packs through Unity Purchasing. The balance lives
 * in the encrypted string coinsRef and is saved to PlayerPrefs under "coins". GetCoins, AddCoins
 * and DeductCoins decrypt that string first, so the plain coins field only holds the working
 * value. A purchase goes from PurchaseCoins to _PurchaseCoins, which starts the store once and
 * waits for OnInitialized. The store then calls ProcessPurchase, which checks the receipt on the
 * device and passes it to _ValidatePurchase to post to the server and credit the coins.
 * IsPurchasing allows one purchase at a time until _ValidatePurchase or OnPurchaseFailed clears
 * it.
 */
using Stores;
using Stores.Singletons;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class ShopManager : MonoBehaviour, IStoreListener
{
		/// <summary>
		/// Instance created on first access to current.
		/// </summary>
		static ShopManager _current = null;
		/// <summary>
		/// Encrypted copy of the balance, read by GetCoins, AddCoins and DeductCoins.
		/// </summary>
		string coinsRef = string.Empty;
		int coins;
		public bool IsUnibillInitCalled = false;
		public bool IsUnibillReady = false;
		public bool UnibillError = false;
		string APIURL = "https://api.game-server.example/junglemash/server/api.php";
		string secret = "YOUR_API_SECRET";
		int CurseCost = 40;
		int PotionCost = 60;
		int SpellBookCost = 120;
		/// <summary>
		/// coinAmounts and coinPrices are parallel arrays: index i pairs a pack size with its price
		/// in hundredths, so 1200 coins cost 499, shown as 4.99. The price lookups and the store's
		/// product list are both built from coinAmounts.
		/// </summary>
		public int[] coinAmounts = new int[] { 200, 1200, 2500, 5000, 15000, 40000 };
		public int[] coinPrices = new int[] { 99, 499, 799, 1499, 3999, 7999 };
		public string coinPrefix = "com.elreno.junglemash.";
		/// <summary>
		/// Set by PurchaseCoins and cleared when a purchase is credited, fails, or no item code is
		/// found.
		/// </summary>
		bool IsPurchasing = false;

		private IStoreController m_Controller;
		private IAppleExtensions m_AppleExtensions;
		CrossPlatformValidator validator;

	  public static ShopManager current
    {
        get 
        {
			// The first access builds a GameObject that persists across scene loads, attaches this
			// component and loads the balance, so init runs once per instance. SessionManager must
			// be reachable at that point.
			if (_current == null)
            {
                GameObject newGameObject = new GameObject();
                newGameObject.name = "ShopManager";
                DontDestroyOnLoad(newGameObject);
                _current = newGameObject.AddComponent<ShopManager>();
				_current.init();
			}
			return _current;
		}
	}

		void init()
    {
        // Loads the saved balance, then sets it to zero if it is above 10000 with no purchases, no
        // gift coins, fewer than 50 ad views and fewer than 500 spin wins. It also sets it to zero
        // if it is above 1000 with session time under 10 and no gift coins.
        coins = JMUtil.DecryptInt(PlayerPrefs.GetString("coins"), 100);
        if (coins > 10000 &&
            SessionManager.current.LifeTimePurchases == 0 &&
            SessionManager.current.LifeTimeAdViews < 50 &&
            SessionManager.current.LifeTimeSpinWins < 500 &&
            SessionManager.current.LifeTimeGiftCoins == 0)
        {
            coins = 0;

        }

        if (coins > 1000 &&
            SessionManager.current.LifeTimeSessionTime < 10 &&
            SessionManager.current.LifeTimeGiftCoins == 0)
        {
            coins = 0;
        }

        // The checked value becomes the in-memory balance; it is not written to PlayerPrefs here.
        coinsRef = JMUtil.EncryptInt(coins);
    }

    public void ResetAll()
    {
        coins = 0;
        coinsRef = JMUtil.EncryptInt(coins);
        PlayerPrefs.Save();
    }

    public int GetBoosterCost(int boosterId)
    {
        // Any other booster id costs 0.
        if (boosterId == (int)Levels.Boosters.Curse) return CurseCost;
        else if (boosterId == (int)Levels.Boosters.Potion) return PotionCost;
        else if (boosterId == (int)Levels.Boosters.SpellBook) return SpellBookCost;
        else return 0;
    }

    public int GetCoinsPrice(int coinCount)
    {
        // Linear search over the parallel arrays; 2500 gives 799, but a size not in coinAmounts,
        // such as 3000, gives 0.
        for (int i = 0; i < coinAmounts.Length; i++)
        {
            if (coinAmounts[i] == coinCount) return coinPrices[i];
        }
        return 0;
    }

    public string GetItemCode(int coinCount)
    {
        // For 5000 this yields coinPrefix followed by 5000coins, the same id registered with the
        // store during initialization.
        return coinPrefix + coinCount + "coins";
    }

    /// <summary>
    /// Inverse of GetItemCode: rebuilds each pack's id and returns the matching amount, or 0 for an
    /// unknown id.
    /// </summary>
    public int GetCoinsByItemCode(string itemCode)
    {
        for (int i = 0; i < coinAmounts.Length; i++)
        {
            if (itemCode == GetItemCode(coinAmounts[i])) return coinAmounts[i];
        }
        return 0;
    }

    public void RedeemGift(string code)
    {
        // The code is expected in the suffix form, such as 2500coins; a code that matches no pack
        // gives 0 and nothing is credited.
        int giftCoins = GetCoinsByItemCode("com.elreno.junglemash." + code);
        if (giftCoins > 0)
        {
            // Gift coins are added to the lifetime stats, which init checks on the next load.
            SessionManager.current.LifeTimeGiftCoins += giftCoins;
            SessionManager.current.SaveData();

            AddCoins(giftCoins);

            if (MainMenu.current != null && MainMenu.current.gameObject)
            {
                MainMenu.current.OnGiftReceived(giftCoins);
            }
        }
    }

    public void AddCoins(int addition)
    {
        // Starts from the decrypted coinsRef rather than the coins field, then re-encrypts and
        // saves.
        coins = JMUtil.DecryptInt(coinsRef, 0);
        coins += addition;
        coinsRef = JMUtil.EncryptInt(coins);

        SaveCoins();
    }

    public void DeductCoins(int deductions)
    {
        coins = JMUtil.DecryptInt(coinsRef, 0);
        coins -= deductions;
        coinsRef = JMUtil.EncryptInt(coins);
        SaveCoins();
    }

    /// <summary>
    /// Encrypts the coins field, so it must run after AddCoins or DeductCoins has updated coins.
    /// </summary>
    void SaveCoins()
    {
        PlayerPrefs.SetString("coins", JMUtil.EncryptInt(coins));
        PlayerPrefs.Save();
    }

    public int GetCoins()
    {
        coins = JMUtil.DecryptInt(coinsRef, 0);
        // Callers get a value clamped to 0..99999999, so a negative stored balance reads as 0.
        return Mathf.Clamp(coins, 0, 99999999);
    }

    public void RestorePurchases()
    {
        
    }

		public void PurchaseCoins(int coinCount)
		{
				// Further calls are ignored while a purchase is in progress.
				if (!IsPurchasing)
				{
						IsPurchasing = true;
						StartCoroutine(_PurchaseCoins(coinCount));
				}
		}

		IEnumerator _PurchaseCoins(int coinCount)
		{
				// Store setup runs on the first purchase if it has not run earlier.
				if (!IsUnibillInitCalled) {
						InitUnibill();
				}

				// Checks once per frame until OnInitialized sets the ready flag.
				while (!IsUnibillReady) {
						yield return null;
				}

				string item = GetItemCode(coinCount);
				if (item != string.Empty)
				{
						// The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
						m_Controller.InitiatePurchase(item);
				}
				else IsPurchasing = false;
				yield return null;
		}

    IEnumerator _ValidatePurchase(string receipt, string itemId)
    {
        // Posts the receipt with an MD5 hash of the stored secret, the receipt and the item id,
        // plus version, platform, device id, level, the active offer and the social login details
        // when present.
        WWWForm form = new WWWForm();
        form.AddField("action", "verify");
        form.AddField("receipt", receipt);
        form.AddField("itemId", itemId);
        form.AddField("hash", JMUtil.MD5(secret + receipt + itemId));
        form.AddField("version", LevelFactory.version);
        form.AddField("platform", JMUtil.GetPlatformTitle());
        form.AddField("jmid", JMUtil.GetDeviceId());

        form.AddField("level", LevelFactory.CurrentLevel);
        form.AddField("coins", GetCoinsByItemCode(itemId));
        if (Offers.current != null && Offers.current.gameObject && Offers.current.gameObject.activeSelf)
        {
            form.AddField("offer", Offers.current.OfferCode);
        }
        if (SocialManager.current != null && SocialManager.current.IsLoggedIn())
        {
            form.AddField("userid", SocialManager.current.GetFBUserId());
            form.AddField("token", SocialManager.current.GetAccessToken());
        }

        WWW www = new WWW(APIURL, form);
        // After the request completes, the coins for itemId are credited and the purchase is
        // logged at its table price divided by 100, so 799 becomes 7.99; then ads are removed and
        // the shop is notified.
        yield return www;
        www.Dispose();
        
        int coinCount = GetCoinsByItemCode(itemId);
        AddCoins(coinCount);

        SessionManager.current.OnCoinBuy(coinCount);

        if (Elreno.Adrotator.MyAdRotator.current != null)
        {
            Elreno.Adrotator.MyAdRotator.current.RemoveAds();
        }

        SocialManager.current.LogEvent(SocialManager.AppEventName.Purchase, current.GetCoinsPrice(coinCount) / 100f, coinCount + " coins");
        if (Shop.current && Shop.current.gameObject && Shop.current.gameObject.activeInHierarchy)
                Shop.current.OnCoinSucceed(coinCount);

        // The guard is cleared last so the next PurchaseCoins call can start.
        IsPurchasing = false;
        yield return null;
    }

	public void InitUnibill()
	{
		// Calls after the first return without doing anything.
		if (IsUnibillInitCalled)
			return;

		var module = StandardPurchasingModule.Instance();
		module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
		var builder = ConfigurationBuilder.Instance(module);
		builder.Configure<IMicrosoftConfiguration>().useMockBillingSystem = true;

		// Registers one consumable product per pack size, with ids built the same way as in
		// GetItemCode.
		for (int i = 0; i < coinAmounts.Length; i++) {
				builder.AddProduct (coinPrefix + coinAmounts [i] + "coins", ProductType.Consumable);
		}
		builder.Configure<IAmazonConfiguration>().WriteSandboxJSON(builder.products);

				// The validator is created before Initialize so ProcessPurchase can use it.
				validator = new CrossPlatformValidator (GooglePlayTangle.Data (), AppleTangle.Data (), Application.bundleIdentifier);
		UnityPurchasing.Initialize(this, builder);
		IsUnibillInitCalled = true;
	}

  public float GetLocalizedPrice(string itemCode)
  {
      // The store's price is used only after initialization and only when it is positive.
      // Otherwise the table is used, for example 1499 / 100 = 14.99, or 0 for an unknown id.
      if (IsUnibillReady)
      {
          for (int i = 0; i < m_Controller.products.all.Length; i++)
          {
              if (m_Controller.products.all[i].definition.id == itemCode && m_Controller.products.all[i].metadata.localizedPrice > 0)
              {
                  return (float)m_Controller.products.all[i].metadata.localizedPrice;
              }
          }
      }
      return GetCoinsPrice(GetCoinsByItemCode(itemCode)) / 100f;
  }

  public string GetLocalizedCurrency(string itemCode)
  {
      if (IsUnibillReady)
      {
          for (int i = 0; i < m_Controller.products.all.Length; i++)
          {
              if (m_Controller.products.all[i].definition.id == itemCode && m_Controller.products.all[i].metadata.localizedPrice > 0)
              {
                  return m_Controller.products.all[i].metadata.isoCurrencyCode;
              }
          }
      }
      // Matches the table prices that GetLocalizedPrice falls back to.
      return "USD";
  }
    
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
		{
				// The controller is kept for InitiatePurchase and the price lookups.
				m_Controller = controller;
		m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();

				m_AppleExtensions.RegisterPurchaseDeferredListener (OnDeferred);

		Debug.Log("Available items:");
		foreach (var item in controller.products.all)
		{
			if (item.availableToPurchase)
			{
				Debug.Log(string.Join(" - ", new[] {
					item.metadata.localizedTitle,
					item.metadata.localizedDescription,
					item.metadata.isoCurrencyCode,
					item.metadata.localizedPrice.ToString(),
					item.metadata.localizedPriceString,
					item.transactionID,
					item.receipt
				}));
			}
		}
		// Set last, so _PurchaseCoins resumes only after m_Controller is assigned.
		IsUnibillReady = true;
		}

	



	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("Billing failed to initialize!");
		switch (error)
		{
		case InitializationFailureReason.AppNotKnown:
			Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");

			break;
		case InitializationFailureReason.PurchasingUnavailable:
			// Ask the user if billing is disabled in device settings.
			Debug.Log("Billing disabled!");
			break;
		case InitializationFailureReason.NoProductsAvailable:
			// Developer configuration error; check product metadata.
			Debug.Log("No products available for purchase!");
			break;
		}

			// Only the error flag is set; the ready flag stays false.
			UnibillError = true;
	}
    

    private void onTransactionsRestored(bool success)
    {
    }

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
				Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
				Debug.Log("Receipt: " + e.purchasedProduct.receipt);

				// Receipts are checked on the device only on these platforms; on others the
				// purchase goes straight to _ValidatePurchase.
				if (Application.platform == RuntimePlatform.Android ||
						Application.platform == RuntimePlatform.IPhonePlayer ||
						Application.platform == RuntimePlatform.OSXPlayer) {
						try {
								var result = validator.Validate(e.purchasedProduct.receipt);
								Debug.Log("Receipt is valid. Contents:");
								foreach (IPurchaseReceipt productReceipt in result) {
										Debug.Log(productReceipt.productID);
										Debug.Log(productReceipt.purchaseDate);
										Debug.Log(productReceipt.transactionID);

										GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
										if (null != google) {
										Debug.Log(google.purchaseState);
										Debug.Log(google.purchaseToken);
										}

										AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
										if (null != apple) {
										Debug.Log(apple.originalTransactionIdentifier);
										Debug.Log(apple.cancellationDate);
										Debug.Log(apple.quantity);
										}
								}
						} catch (IAPSecurityException) {
								Debug.Log("Invalid receipt, not unlocking content");
								// Returning Complete closes the transaction without crediting
								// coins.
								return PurchaseProcessingResult.Complete;
						}
				}

				// Coins are credited later in _ValidatePurchase, although the transaction is
				// already reported as complete.
				StartCoroutine(_ValidatePurchase(e.purchasedProduct.receipt, e.purchasedProduct.definition.id));
				return PurchaseProcessingResult.Complete;
		}

		void OnDeferred (Product item)
		{
		}

		public void OnPurchaseFailed (Product item, PurchaseFailureReason r)
		{
				if (Shop.current && Shop.current.gameObject && Shop.current.gameObject.activeInHierarchy)
						Shop.current.OnPurchaseFailed ();
				// Clears the guard so the player can try again.
				IsPurchasing = false;
		}

}
