using UnityEngine;

/// <summary>
/// Switch that drives the torch coded one less than its own: each hit turns the torch off, or on
/// again. It is never destroyed.
/// </summary>
public class TorchSwitch : Crate
{
	public int Code = 0;
	public Torch TargetTorch;

	float LastHitTime = 0;

	/// <summary>
	/// Starts the hit lockout, so the blast going on when the switch is placed does not switch it.
	/// </summary>
	public void Init ()
	{
		LastHitTime = Time.time;
	}

	public override void OnHit (Jewel jewel, bool neighborHit, int powerup)
	{
		// One match or blast can reach the switch from two cells at once; a 0.4 s lockout makes
		// it a single switch.
		if (TargetTorch == null || LastHitTime > Time.time - 0.4f) {
			return;
		}

		LastHitTime = Time.time;

		if (TargetTorch.IsOn) {
			TargetTorch.TurnOff ();
		} else {
			TargetTorch.TurnOn ();
		}
	}
}
