/*
 * Timed status effects on a GameobjectData. ApplyInstancedBuff treats this component as a template
 * and uses a static registry, keyed by BuffIdentifier and target, to keep one live copy per
 * target. Applying again only refreshes that copy's duration; otherwise the template's GameObject
 * is cloned under the target and started. ProcessBuff hooks the target's damage and regeneration
 * events, runs InitializeBuff, counts CurrentDuration down in physics steps, then runs ExpireBuff,
 * unhooks, leaves the registry and destroys the clone. Subclasses override the virtual hooks to
 * add their effects.
 */
using Sollevik.Core.SollevikAttributes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a buff template with a probability from 0 to 100. ApplyBuff applies the buff without
/// checking Probability.
/// </summary>
public class BuffSourceEntry
{
    public BasicBuff BuffToApply;
    [Range(0, 100)]
    public int Probability;
    public void ApplyBuff(GameobjectData target)
    {
        BuffToApply.ApplyInstancedBuff(target);
    }
}

public class BasicBuff : MonoBehaviour, IOwnable
{
    /// <summary>
    /// Shared across all buffs, mapping BuffIdentifier to target to live instance. An entry is
    /// removed when its buff's ProcessBuff finishes.
    /// </summary>
    public static Dictionary<string, Dictionary<GameobjectData, BasicBuff>> ActiveBuffs = new Dictionary<string, Dictionary<GameobjectData, BasicBuff>>();

    public string BuffIdentifier;
    public float Duration;
    [ReadonlyText]
    public float CurrentDuration;
    public bool DestroyOnExpire;
    public GameobjectData Data;
    public GameobjectData Owner { get ; set ; }

    public void ApplyInstancedBuff(GameobjectData data)
    {
        if (ActiveBuffs.TryGetValue(BuffIdentifier, out var dict))
        {
            if (dict.TryGetValue(data, out var buff))
            {
                // Re-applying resets the remaining time to the full Duration rather than adding to
                // it.
                if (buff != null)
                    buff.CurrentDuration = Duration;
                return;
            }
        }
        else
        {
            dict = new Dictionary<GameobjectData, BasicBuff>();
            ActiveBuffs[BuffIdentifier] = dict;
        }

        // The clone copies every field of this template, including subclass settings. It is made a
        // child of the target so it moves with the target and is destroyed with it.
        var newBuff = Instantiate(gameObject, data.transform).GetComponent<BasicBuff>();
        newBuff.transform.localPosition = Vector3.zero;
        newBuff.transform.localRotation = Quaternion.identity;

        newBuff.Data = data;
        // Clones always destroy themselves on expiry, whatever the template says.
        newBuff.DestroyOnExpire = true;

        dict[data] = newBuff;

        newBuff.ApplyBuff();
    }

    public void ApplyBuff()
    {
        StartCoroutine(ProcessBuff());
    }

    /// <summary>
    /// For a buff placed directly in a hierarchy rather than cloned. It targets the nearest
    /// GameobjectData above it and is never entered in ActiveBuffs. A permanent buff gets a
    /// duration of int.MaxValue seconds.
    /// </summary>
    public void ApplyBuffToParent(bool permanent)
    {
        Data = GetComponentInParent<GameobjectData>();
        if (permanent)
        {
            Duration = int.MaxValue;
        }
        ApplyBuff();
    }

    private void Data_OnDamageCalculation(DamageCalculationEventArgs obj)
    {
        DamageCalculationEffect(obj);
    }
    private void Data_OnDamaged(DamageCalculationEventArgs obj)
    {
        OnDamagedEffect(obj);
    }
    private void Data_OnRegenerationCalculation(RegenerationCalculationEventArgs obj)
    {
        RegenerationCalculationEffect(obj);
    }
    protected virtual void DamageCalculationEffect(DamageCalculationEventArgs obj) { }
    protected virtual void OnDamagedEffect(DamageCalculationEventArgs obj) { }
    protected virtual void RegenerationCalculationEffect(RegenerationCalculationEventArgs obj) { }
    /// <summary>
    /// The default hooks wait one physics step, so the countdown starts at the next fixed update.
    /// </summary>
    protected virtual IEnumerator InitializeBuff()
    {
        yield return new WaitForFixedUpdate();
    }

    protected virtual IEnumerator ExpireBuff()
    {
        yield return new WaitForFixedUpdate();
    }

    public IEnumerator ProcessBuff()
    {
        Data.OnRegenerationCalculation += Data_OnRegenerationCalculation;
        Data.OnDamaged += Data_OnDamaged;
        Data.OnDamageCalculation += Data_OnDamageCalculation;

        yield return InitializeBuff();

        // Set after InitializeBuff, so an Expire call made during initialization is overwritten.
        CurrentDuration = Duration;
        while (CurrentDuration > 0)
        {
            // The countdown drops by fixedDeltaTime per physics step, so Duration 1 with 0.02 s
            // steps lasts 50 steps. Refresh and Expire work by writing CurrentDuration directly.
            CurrentDuration -= Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        yield return ExpireBuff();

        Data.OnRegenerationCalculation -= Data_OnRegenerationCalculation;
        Data.OnDamaged -= Data_OnDamaged;
        Data.OnDamageCalculation -= Data_OnDamageCalculation;

        if (ActiveBuffs.TryGetValue(BuffIdentifier, out var dict)) { 
            dict.Remove(Data); 
        }

        if (DestroyOnExpire) { 
            Destroy(gameObject); 
        }
    }

    public void Expire()
    {
        // The loop ends on its next check, and ExpireBuff and the cleanup still run.
        CurrentDuration = 0;
    }
}
