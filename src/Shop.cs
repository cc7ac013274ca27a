/*
 * Runs the coin shop panel: it pauses the game while open, shows a price per coin pack and passes
 * purchases to ShopManager. Each CoinPrices entry pairs by index with ShopManager's coinAmounts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Shop : MonoBehaviour 
{
	public static Shop current = null;
	public static bool IsShopActive = false;
	
	public GameManager.GameModes LastMode;

	public Text[] CoinPrices;

	void Awake()
	{
		current = this;
		IsShopActive = true;
	}

	void OnEnable()
	{
		// In BuyOutOfMoves mode the shop neither saves nor changes the mode, and OnDisable skips
		// restoring it for the same case.
		if (GameManager.current != null && GameManager.current.GameMode != GameManager.GameModes.BuyOutOfMoves)
		{
			LastMode = GameManager.current.GameMode;
			GameManager.current.GameMode = GameManager.GameModes.Paused;
		}
		IsShopActive = true;

		Localize();
	}
	
	void OnDisable()
	{
		IsShopActive = false;
		if (GameManager.current != null && GameManager.current.GameMode != GameManager.GameModes.BuyOutOfMoves)
		{
			GameManager.current.GameMode = LastMode;
		}
	}

	void Localize()
	{
		for (int i = 0; i < CoinPrices.Length; i++)
		{
			int _coins = ShopManager.current.coinAmounts[i];
			// The price is divided by 100, e.g. 199 gives 1.99 and the fallback text "$1.99".
			float _price = (float)ShopManager.current.GetCoinsPrice(_coins) / 100.0f;

			//Local price
			string _storeItemCode = ShopManager.current.GetItemCode(_coins);
			float _storePrice = ShopManager.current.GetLocalizedPrice(_storeItemCode);
			string _currencyCode = ShopManager.current.GetLocalizedCurrency(_storeItemCode);

			string _priceText = "$" + _price;

			// Only these four currency codes switch to the store's own price; any other code keeps
			// the dollar fallback.
			switch (_currencyCode)
			{
			case "USD":
				_priceText = "$" + _storePrice;
				break;
				
			case "GBP":
				_priceText = "£" + _storePrice;
				break;
				
			case "JPY":
				_priceText = "¥" + _storePrice;
				break;
				
			case "INR":
				_priceText = "₹" + _storePrice;
				break;
			}

			CoinPrices[i].text = _priceText;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (WindowManager.current.IsMoving) {return;}
			if (GameManager.current != null)
			{
				GameManager.current.OnBackButtonPressed();
			}
		}
	}

	public void BuyCoins(int index)
	{
		SoundManager.current.PlayClickSound();
		ShopManager.current.PurchaseCoins(ShopManager.current.coinAmounts[index]);
	}

	public void OnCoinSucceed(int coins)
	{
		int _coins = 0;
		// Extra coins come only from an active offer whose code matches the pack, e.g. 500 coins
		// needs OfferCode "500coins"; otherwise nothing is added here, but the sound and coin
		// refresh still run.
		if (Offers.current != null && Offers.current.gameObject && Offers.current.gameObject.activeSelf && Offers.current.OfferCode == coins + "coins")
		{
			_coins = Offers.GetOfferCoins(coins + "coins");
			Offers.SetOfferBuyTime(coins + "coins");
		}
		if (_coins > 0)
		{
			ShopManager.current.AddCoins(_coins);
		}
		SoundManager.current.PlayBuyCoinSound();
		HeaderBoard.current.RefreshCoins();
	}

	public void OnPurchaseFailed()
	{

	}

	public void OnPurchaseCancelled()
	{

	}
}
