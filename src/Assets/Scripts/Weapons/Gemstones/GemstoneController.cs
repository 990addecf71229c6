/*
 * While Fire1 is held, calls Effekt at most once per cooldown, so twice a second at 0.5.
 */
using UnityEngine;

public class GemstoneController : MonoBehaviour
{
	float currentTime;
	public float cooldown = 0.5f;

	void Start()
	{
		
	}
	
	void Update()
	{
		if(currentTime > 0)
		{
			currentTime -= Time.deltaTime;
		}
		else if (Input.GetButton("Fire1"))
		{
			currentTime = cooldown;
			Effekt();
		}
	}

	public virtual void Effekt()
	{

	}
}
