/*
 * Lets a bullet carve voxel terrain on impact. When the hit object sits under a voxel generator
 * and the bullet's power reaches MinimumBulletPower, TerrainKiller destroys terrain with a radius
 * scaled by this object's x scale, and the impact effect plays.
 */
using UnityEngine;

public class BulletTerrainKiller : MonoBehaviour {

    public BulletScript Bullet;
    public float Power;
    public float Radius;
    public float MinimumBulletPower = 1f;

    void Start() {
        // The handler is subscribed in Start, so Bullet must be assigned before then.
        Bullet.OnBulletImpact += Bullet_OnBulletImpact;
    }

    private void Bullet_OnBulletImpact(GameObject obj) {
       if(Bullet.Power < MinimumBulletPower) return;

        var generator = obj.GetComponentInParent<Sollevik.VoxelGen.VoxelGenerator>();
        if (generator && TerrainKiller.Instance) {
            TerrainKiller.Instance.ApplyVoxelDestruction(Radius * transform.lossyScale.x, Power, transform.position, generator);
            if (Bullet._ImpactEffect) {
                var effect = Instantiate(Bullet._ImpactEffect, gameObject.transform.position, transform.rotation);
                effect.transform.localScale = Vector3.one * Bullet.ImpactEffectScale;
                effect.gameObject.layer = gameObject.layer;
                effect.Play();
            }
        }
    }

}
