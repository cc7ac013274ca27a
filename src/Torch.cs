/*
 * A torch crate that, while on, converts neighbouring jewels to Fire or Inferno after player
 * moves. OnHit is empty, so hits never damage it. TurnOn and TurnOff swap the overlay and smoke,
 * set IsOn and play a sound. Update gates spreading on Play mode, allowed moves, the fire
 * countdown, the board having landed, the spread delay and a change in LevelMoveStats. Spread
 * follows Fire.Spread and writes Fire's static time stamps, so torches also hold back ordinary
 * fires.
 */
using UnityEngine;

public class Torch : Crate
{
	public GameObject TorchOverlay;
	public GameObject FireEffect;
	public GameObject FireParticles;
	public GameObject Smoke;
	public int Code = 0;
	public bool IsOn = true;
	public bool FastSpread = false;

	/// <summary>
	/// Static, so all torches share one move snapshot, separate from Fire's; each Awake resets it.
	/// </summary>
	static int lastLevelMoveCount = 0;
	float counter = 0;
	float SpreadDelay = 0;
	float LastSpreadTime = 0;
	bool lastMoved = false;

	void Awake ()
	{
		FireEffect.GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingLayerName = "GameBoard";
		FireEffect.GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingOrder = 5;

		FireParticles.GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingLayerName = "GameBoard";
		FireParticles.GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingOrder = 5;

		Smoke.GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingLayerName = "GameBoard";
		Smoke.GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingOrder = 5;
		// Init
		lastLevelMoveCount = GameManager.current.LevelMoveStats;
	}

	/// <summary>
	/// Left empty so a torch cannot be damaged or destroyed by hits.
	/// </summary>
	public override void OnHit (Jewel jewel, bool neighborHit, int powerup)
	{

	}

	public void TurnOn ()
	{
		TorchOverlay.SetActive (true);
		Smoke.SetActive (false);
		// Stamping the time means the next spread must come from a later fixed step.
		LastSpreadTime = Time.time;
		IsOn = true;

		SoundManager.current.PlayCreateFireSound (0);
	}

	public void TurnOff ()
	{	
		Smoke.SetActive (true);
		TorchOverlay.SetActive (false);
		IsOn = false;

		SoundManager.current.PlayHitFireSound ();
	}

	// Update is called once per frame
	void Update ()
	{
		if (GameManager.current.GameMode != GameManager.GameModes.Play) {
			return;
		}

		if (GameManager.current.AllowMove == false) {
			return;
		}

		if (GameManager.current.FireSpreadMovesCountDown > 0) {
			return;
		}

		// Counts only while spreading is allowed, unlike Fire, which counts every frame.
		counter += Time.deltaTime;

		// Check Jewel counter condition too
		if (GameManager.current.IsLanded == true && IsOn == true
			&& counter > SpreadDelay
			&& LastSpreadTime < Time.fixedTime - SpreadDelay
			&& lastLevelMoveCount != GameManager.current.LevelMoveStats) {
			
			// If lastMoved is set, this pass only clears it and keeps the old snapshot, so a later
			// frame on the same move calls Spread.
			if (!lastMoved) {
				lastLevelMoveCount = GameManager.current.LevelMoveStats;
				Spread ();
				lastMoved = true;
			} else {
				lastMoved = false;
			}
		}
	}

	public void Spread ()
	{
		if (GameManager.current.AllowMove == false
		    || GameManager.current.GameMode != GameManager.GameModes.Play) {
			return;
		}

		Cell[] neighbors = GameManager.current.getLevel ().GetNeighborCells (column, row, false);

		// Room for four candidates, so GetNeighborCells is expected to return at most four cells.
		Jewel[] Jewels = new Jewel[ 4 ];
		int JewelCount = 0;

		bool allowFastSpreadSound = true;

		for (int a=0; a< neighbors.Length; a++) {
			Jewel jewel = PoolManager.current.GetJewelAtLocation (neighbors [a].Column, neighbors [a].Row);
			if (jewel && jewel.IsBomb == false && jewel.IsDestroyed == false 
			    && jewel.AllowMove == true && jewel.PowerUp != 3 && jewel.IsLocked() == false) {
				if (FastSpread == true) {

					GameManager.current.AddItem ("Inferno", jewel.column, jewel.row);

					if (jewel.IsFruit) {
						GameManager.current.getLevel ().BananaLeft += 1;
					}

					GameManager.current.OnJewelMove();

					jewel.gameObject.SetActive (false);
					// The chained assignment also sets Fire's static inferno stamp, holding back
					// inferno spread from Fire objects.
					Fire.LastInfernoSpreadTime = LastSpreadTime = Time.time;

					if (allowFastSpreadSound) {
						SoundManager.current.PlayCreateFireSound(1);
						allowFastSpreadSound = false;
					}

				} else {
					Jewels [JewelCount] = jewel;
					JewelCount++;
				}
			}
		}

		allowFastSpreadSound = true;

		if (JewelCount > 0) {
			// Picks one candidate at random; Random.Range with an exclusive maximum covers indexes
			// 0 to JewelCount - 1.
			Jewel jewel = Jewels [UnityEngine.Random.Range (0, JewelCount)];

			SoundManager.current.PlayCreateFireSound(0);
			Fire.LastFireSpreadTime = LastSpreadTime = Time.time;

			GameManager.current.AddItem ("Fire", jewel.column, jewel.row);

			if (jewel.IsFruit)
				GameManager.current.getLevel ().BananaLeft += 1;

			GameManager.current.OnJewelMove();

			jewel.gameObject.SetActive (false);
		}
	}
}
