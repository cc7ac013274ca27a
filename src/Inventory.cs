/*
 * Shows a booster shop over the paused game board: enabling it sets Inventory mode, stops time and
 * sets lock or unlock icons in pairs, as items 0–1, 2–3 and 4–5 sell boosters 0, 1 and 2 in packs
 * of 1 and 3. A purchase either opens the full shop when coins are short or deducts, credits and
 * closes with the new booster highlighted. Closing slides the panel out and the game header down
 * before time resumes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Inventory : MonoBehaviour {

	public GameObject BackButton;
	public RectTransform ShopRect;
	private RectTransform myRect;
	public GameObject GrayWindow;
	public RectTransform GameboardHeader;
	public RectTransform InventoryHeader;
	public Text HeaderTitleText;
	public GameObject[] LockIcons;
	public GameObject[] UnlockIcons;

	private bool _allowClick = true;

	void Awake(){
		myRect = GetComponent<RectTransform> ();
	}

	void OnEnable(){
		StopAllCoroutines ();
		_allowClick = true;
		GameManager.current.GameMode = GameManager.GameModes.Inventory;
		Time.timeScale = 0f;

		bool curseUnlock = GameBoardHeader.current.IsBoosterUnlocked (0);
		LockIcons [0].SetActive (!curseUnlock);
		LockIcons [1].SetActive (!curseUnlock);
		UnlockIcons [0].SetActive (curseUnlock);
		UnlockIcons [1].SetActive (curseUnlock);

		bool potionUnlock = GameBoardHeader.current.IsBoosterUnlocked (1);
		LockIcons [2].SetActive (!potionUnlock);
		LockIcons [3].SetActive (!potionUnlock);
		UnlockIcons [2].SetActive (potionUnlock);
		UnlockIcons [3].SetActive (potionUnlock);

		bool spellUnlock = GameBoardHeader.current.IsBoosterUnlocked (2);
		LockIcons [4].SetActive (!spellUnlock);
		LockIcons [5].SetActive (!spellUnlock);
		UnlockIcons [4].SetActive (spellUnlock);
		UnlockIcons [5].SetActive (spellUnlock);
		StartCoroutine (CheckClosed());
	}

	/// <summary>
	/// Treats the back button appearing and then vanishing as a close with no purchase; BuyBooster
	/// stops this coroutine before hiding the button itself, so a buy or shop trip does not trigger
	/// a second close.
	/// </summary>
	IEnumerator CheckClosed(){
		while (!BackButton.activeSelf) {
			yield return null; 
		}
		while (BackButton.activeSelf) {
			yield return null; 
		}
		StartCoroutine(CloseInventory(-1, false));
	}

	void Update(){
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (WindowManager.current.IsMoving || !_allowClick || !BackButton.activeInHierarchy) {
				return;
			}
			GameManager.current.OnBackButtonPressed ();
		}
	}

	/// <summary>
	/// Locked items are ignored. E.g. item 3 buys 3 of booster 1 at three times its unit cost; item
	/// 0 keeps the defaults, 1 of booster 0.
	/// </summary>
	public void BuyBooster(int item){
		// As for Escape, a buy waits until no close or shop slide is running.
		if (LockIcons [item].activeSelf || WindowManager.current.IsMoving || !_allowClick) {
			return;
		}

		int b = 0, n=1;
		if (item == 1) {
			b = 0;
			n = 3;
		}
		if (item == 2) {
			b = 1;
			n = 1;
		}
		if (item == 3) {
			b = 1;
			n = 3;
		}
		if (item == 4) {
			b = 2;
			n = 1;
		}
		if (item == 5) {
			b = 2;
			n = 3;
		}

		int price = ShopManager.current.GetBoosterCost(b) * n;
		if (price > ShopManager.current.GetCoins()) {
			SoundManager.current.PlayClickSound ();
			StopAllCoroutines ();
			StartCoroutine(OpenShop());
		} else {
			StopAllCoroutines ();
			SoundManager.current.PlayBuyBoosterSound ();
			ShopManager.current.DeductCoins(price);
			ScoreManager.instance().AddBooster(b, n);
			HeaderBoard.current.RefreshCoins ();
			StartCoroutine(CloseInventory(b, true));
		}
	}

	IEnumerator OpenShop(){
		BackButton.SetActive (false);
		yield return StartCoroutine(WindowManager.current.SlideOut(InventoryHeader, myRect));
		GameManager.current.OpenShop ();
		gameObject.SetActive (false);
		yield return null;
	}

	/// <summary>
	/// Time resumes only after both slides finish; after a purchase, booster 0 is also activated,
	/// booster 2 opens the spell book, and boosters 0 and 1 play the highlight sound.
	/// </summary>
	IEnumerator CloseInventory(int boosterId, bool bought){
		_allowClick = false;
		BackButton.SetActive (false);
		yield return StartCoroutine(WindowManager.current.SlideOut(InventoryHeader, myRect));
		GrayWindow.SetActive(false);
		yield return StartCoroutine(WindowManager.current.SlideDown(GameboardHeader));
		GameManager.current.GameMode = GameManager.GameModes.Play;
		Time.timeScale = 1f;
		if(bought){
			if(boosterId >= 0){
				GameBoardHeader.current.HighlightBooster(boosterId);
				GameBoardHeader.current.ShowBoosterCounts();
			}
			if(boosterId == 0){
				GameBoardHeader.current.ActivateBooster(GetBoosterName(boosterId));
			}
			if (boosterId == 2) {
				GameBoardHeader.current.OpenSpellBook();
			}
			if(boosterId < 2){
				SoundManager.current.PlayBuyBoosterHighlightSound();
			}
		}
		_allowClick = true;
		gameObject.SetActive (false);
		yield return null;
	}

	private string GetBoosterName(int boosterId){
		if (boosterId == 0) {
			return "Curse";
		}
		if (boosterId == 1) {
			return "Potion";
		}
		if (boosterId == 2) {
			return "SpellBook";
		}
		// Any other id yields an empty name.
		return string.Empty;
	}

}
