/*
 * Fires the launcher's bullet each time the base cooldown allows an effect.
 */
using UnityEngine;

public class AttackGemstone : GemstoneController
{
	public BulletLauncher Launcher;

	private void Start()
	{
		if (!Launcher)
		{
			Launcher = GetComponent<BulletLauncher>();
		}
	}

	public override void Effekt()
	{
		Launcher._LaunchBullet();
	}

}
