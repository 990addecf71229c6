/*
 * Randomly dodges sideways from projectiles whose path crosses this object. A coroutine started in
 * AIStart rerolls Dodgevalue between −1 and 1 every 0–3 seconds. Each AIUpdate, after a DodgeRate
 * roll, it finds projectiles within DetectorRange, raycasts along each one's heading against its
 * own layer, and pushes its rigidbody perpendicular to every threatening projectile.
 */
using System.Collections;
using UnityEngine;

public class AI_Evasion : AI_Base
{

    /// <summary>
    /// Chance to dodge Projectile
    /// </summary>
    [Tooltip("Chance to dodge Projectile")]
    [Range(0f, 1f)]
    public float DodgeRate = 0.5f;
    public float DodgeSpeed = 1f;
    public float DetectorRange;
    public LayerMask BulletMask;

    public int BulletCount;

    /// <summary>
    /// Only the sign of this value survives, because the dodge vector is normalized after scaling.
    /// A value of exactly zero gives no push.
    /// </summary>
    float Dodgevalue;
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, DetectorRange);
    }
    public override void AIStart()
    {
        StartCoroutine(ChangeValues());
    }
    public IEnumerator ChangeValues()
    {
        while(true)
        {
            Dodgevalue = Random.Range(-1f, 1f);
            yield return new WaitForSeconds(Random.Range(0f, 3f));
        }
    }
    public override void AIUpdate()
    {
        // DodgeRate is a 0–1 probability per AIUpdate call. At 0.5, about half the calls scan for
        // projectiles.
        if (Random.Range(0f, 1f) > DodgeRate)
            return;

        if (AI.UsePhysics3D)
        {
            Collider[] colliders = Physics.OverlapSphere(transform.position, DetectorRange, BulletMask);
            BulletCount = colliders.Length;
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i].GetComponentInParent<BulletScript>())
                {
                    Vector2 dir = colliders[i].transform.right.normalized;
                    Vector2 startPos = colliders[i].transform.position;
                    Debug.DrawLine(startPos, startPos + dir * DetectorRange, Color.blue);
                    // The ray starts 5 units ahead of the projectile along its right axis, runs
                    // 100 units, and hits only this object's layer.
                    if (Physics.Raycast(startPos + dir * 5f, dir, 100f, 1 << this.gameObject.layer))
                    {

                        Vector2 perpendicular = dir;
                        
                        // Rotating the heading 90° about z gives the sideways direction. The sign
                        // of Dodgevalue then picks left or right.
                        perpendicular = Quaternion.Euler(new Vector3(0, 0, 90)) * perpendicular;
                        perpendicular *= Dodgevalue;

                        // The force is Speed × 40 × DodgeSpeed per threatening projectile, so
                        // several projectiles on course add up within one call.
                        AI._Rigidbody.AddForce((perpendicular.normalized) * AI.Speed * 40f * DodgeSpeed);
                    }
                }
            }

        }
        else
        {
            // Same logic for 2D physics, using Rigidbody2D.
            var colliders = Physics2D.OverlapCircleAll(transform.position, DetectorRange, BulletMask);
            BulletCount = colliders.Length;
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i].GetComponentInParent<BulletScript>())
                {
                    Vector2 dir = colliders[i].transform.right.normalized;
                    Vector2 startPos = colliders[i].transform.position;
                    Debug.DrawLine(startPos, startPos + dir * DetectorRange, Color.blue);
                    if (Physics2D.Raycast(startPos + dir * 5f, dir, 100f, 1 << this.gameObject.layer))
                    {
                        Vector2 perpendicular = dir;
                        perpendicular = Quaternion.Euler(new Vector3(0, 0, 90)) * perpendicular;

                        perpendicular *= Dodgevalue;
                        AI._Rigidbody2D.AddForce(perpendicular.normalized * AI.Speed * 40f * DodgeSpeed);
                    }
                }
            }

        }
    }
}
