/*
 * Builds up discrete charge stages while a controller reports cast time, then releases them. Each
 * time the timer passed in reaches TimePerCharge, one stage is bought for ManacostPerStage and the
 * timer is reset through the ref parameter. The scalers and the sound pitch follow the stage
 * count. FinishCasting starts the release sequence if any stage was gained, then resets
 * everything.
 */
using UnityEngine;

public class BasicStagedSpell : BasicAbility
{
    public ProceduralDataScaler[] ChargeSystems;

    public EventSequence FinishChargeSequence;

    public int CurrentCharges;
    public float TimePerCharge = 1;
    public int MaxCharges = 5;
    public int ManacostPerStage;
    
    public float ScaleFactor = 1;

    public bool NormalizedScale;

    public AudioSource ChargeSound;
    public float StartPitch = 0.1f;
    public float PitchIncrease = 0.1f;

    GameobjectData gameobjectData;

    private void Start()
    {
        gameobjectData = GetComponentInParent<GameobjectData>();
    }

    public override void CastEffect(ref float casttime)
    {
        if(ManacostPerStage > gameobjectData.Mana)
        {
            return;
        }


        if (CurrentCharges >= MaxCharges)
            {
                return;
            }

        if(casttime < TimePerCharge)
        {
            return;
        }
        // Zeroing the caller's timer makes each stage take a fresh TimePerCharge.
        casttime = 0;
        gameobjectData.Mana -= ManacostPerStage;

        CurrentCharges++;

        if (ChargeSound)
        {
            // Example: start 0.1 and increase 0.1 give pitch 0.4 at the third stage; the sound
            // starts playing at the first stage.
            ChargeSound.pitch = StartPitch + (CurrentCharges * PitchIncrease);

            if(CurrentCharges == 1)
            {
                ChargeSound.Play();
            }
        }

        float value = CurrentCharges * ScaleFactor;

        if (NormalizedScale)
        {
            // Normalized mode ignores ScaleFactor: 2 of 5 charges gives 0.4.
            value = (float)CurrentCharges / (float)MaxCharges;
        }

        for (int i = 0; i < ChargeSystems.Length; i++)
        {
            ProceduralDataScaler chargeSystem = ChargeSystems[i];

            chargeSystem.SetScale(value);
        }


    }

    public override void FinishCasting(ref float casttime)
    {
        if(CurrentCharges > 0)
        {
            FinishChargeSequence._Startsequence();
        }

        for (int i = 0; i < ChargeSystems.Length; i++)
        {
            ProceduralDataScaler chargeSystem = ChargeSystems[i];

            chargeSystem.SetScale(0f);
        }

        CurrentCharges = 0;

        if (ChargeSound)
        {
            ChargeSound.Stop();
        }
    }
}
