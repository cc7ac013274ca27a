using UnityEngine;

/// <summary>
/// Special offer window for one coin pack, e.g. OfferCode "1200coins": bought while the window is
/// shown, the pack gives its coins a second time (Shop.OnCoinSucceed).
/// </summary>
public class Offers : MonoBehaviour
{
	public static Offers current = null;

	public string OfferCode = string.Empty;

	void Awake()
	{
		current = this;
	}

	void OnEnable()
	{
		SessionManager.current.OnViewOffer(OfferCode);
	}

	/// <summary>
	/// The extra coins of an offer: as many as its pack holds, 0 for a code that is no pack.
	/// </summary>
	public static int GetOfferCoins(string offerCode)
	{
		return ShopManager.current.GetCoinsByItemCode(ShopManager.current.coinPrefix + offerCode);
	}

	public static void SetOfferBuyTime(string offerCode)
	{
		SessionManager.current.OnBuyOffer(offerCode);
	}
}
