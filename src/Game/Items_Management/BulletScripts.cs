/*
 * Three power effects that register with their BulletScript in Awake; the bullet's Power setter
 * then calls UpdatePower on each. The health and damage effects multiply the current value, so
 * repeated calls compound. The scale effect sets an absolute scale and adds to the impact effect
 * scale.
 */
using UnityEngine;

[RequireComponent(typeof(BulletScript))]
public class BulletPowerHealth : MonoBehaviour, IBulletPower
{
    public float HealthFactor = 1;
    BulletScript bullet;

    public void UpdatePower(float power)
    {
        // For example, power 1 with HealthFactor 1 doubles Health; power 0 leaves it unchanged.
        bullet.Health *= 1 + power * HealthFactor;
    }

    private void Awake()
    {
        bullet = GetComponent<BulletScript>();
        bullet.powereffects.Add(this);
    }
}

[RequireComponent(typeof(BulletScript))]
public class BulletPowerScale : MonoBehaviour, IBulletPower
{
    public float InitialValue = 1;
    public float ScaleFactor;
    public float ImpactScaleAddition = 0.1f;

    BulletScript bullet;

    public void UpdatePower(float power)
    {
        // For example, InitialValue 1, ScaleFactor 0.5 and power 2 give a scale of 2 on every
        // axis.
        transform.localScale = Vector3.one * (InitialValue + power * ScaleFactor);
        // Builds on the current value; ResetBulletParameters copies ImpactEffectScale from the
        // template before setting Power, so each reset adds to it only once.
        bullet.ImpactEffectScale += ImpactScaleAddition * power;
    }

    private void Awake()
    {
        bullet = GetComponent<BulletScript>();
        bullet.powereffects.Add(this);
    }
}
[RequireComponent(typeof(BulletScript))]
public class BulletPowerDamage : MonoBehaviour, IBulletPower
{
    public float InitialValue;
    [Tooltip("Damage = bullet.Damage * (InitialValue + power * DamageFactor)")]
    public float DamageFactor = 1;

    BulletScript bullet;

    public void UpdatePower(float power)
    {
        // With the default InitialValue 0, the factor is power times DamageFactor; power 1 keeps
        // Damage and power 0 sets it to 0.
        bullet.Damage *= InitialValue + power * DamageFactor;
    }

    private void Awake()
    {
        bullet = GetComponent<BulletScript>();
        bullet.powereffects.Add(this);
    }
}
