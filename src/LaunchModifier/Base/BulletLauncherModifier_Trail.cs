/*
 * Attaches a separate BulletTrail to every launched bullet, so trail counts are never shared
 * between bullets. While the bullet flies, its BulletTrail periodically spawns a copy of it. Each
 * copy is scaled by TrailParameters and turned by a random angle between TrailAngle_Min and
 * TrailAngle_Max. Copies are launched from BulletContainer.OriginalBulletPrefab when one is set,
 * otherwise from the source bullet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class BulletLauncherModifier_Trail : BulletLauncherModifier
{
    /// <summary>
    /// Multipliers for each trail: power is scaled from the source bullet's power, while speed,
    /// angular speed, lifetime and health are scaled from the spawned bullet's own values.
    /// </summary>
    [Serializable]
    public struct TrailParameters
    {
        public float ForkPowerScale;
        public float ForkSpeedScale;
        public float ForkAngularSpeedScale;
        public float ForkLifetimeScale;
        public float ForkLifeScale;
    }

    public Vector3 TrailAngle_Min = new Vector3(0, 0, -45);
    public Vector3 TrailAngle_Max = new Vector3(0, 0, 45);
    public int MaxTrails = 10;
    public int TrailFrequency = 5;
    public BulletContainer BulletContainer;
    public TrailParameters Parameters;


    public class BulletTrail : IBulletBehavior
    {
        public int TrailFrequency = 5;

        public Vector3 TrailAngle_Min;
        public Vector3 TrailAngle_Max;

        public int MaxTrails = 10;
        public BulletScript BulletTemplate;
        public TrailParameters Parameter;

        /// <summary>
        /// Once this reaches MaxTrails, ProcessBehavior does nothing more.
        /// </summary>
        private int currentTrails;
        /// <summary>
        /// Counts calls to ProcessBehavior since the last trail, not elapsed time.
        /// </summary>
        private float frames;

        public BulletTrail()
        {
            currentTrails = 0;
            frames = 0;
        }

        /// <summary>
        /// Copies only the settings; frames restarts at 0 and currentTrails keeps its default of 0,
        /// so the copy starts with a full trail budget.
        /// </summary>
        public BulletTrail(BulletTrail parent)
        {
            TrailAngle_Min = parent.TrailAngle_Min;
            TrailAngle_Max = parent.TrailAngle_Max;
            MaxTrails = parent.MaxTrails;
            TrailFrequency = parent.TrailFrequency;
            Parameter = parent.Parameter;
            BulletTemplate = parent.BulletTemplate;

            frames = 0;
        }

        public void ProcessBehavior(BulletScript bullet)
        {
            if (currentTrails >= MaxTrails)
                return;

            // With TrailFrequency 5, the first trail comes on the sixth call and then one every
            // fifth call after that (calls 11, 16 and so on).
            if (frames >= TrailFrequency)
            {
                Trail(bullet);
                currentTrails++;
                frames = 0;
            }
            frames++;
        }

        private void Trail(BulletScript sourceBullet)
        {
            BulletScript template = sourceBullet;
            if (BulletTemplate != null)
            {
                template = BulletTemplate;
            }

            BulletScript Fork = sourceBullet._LaunchBullet(Vector3.zero, template);
            Fork.Power = sourceBullet.Power * Parameter.ForkPowerScale;
            Fork.moveSpeed *= Parameter.ForkSpeedScale;
            Fork.angularSpeed *= Parameter.ForkAngularSpeedScale;
            Fork.Lifetime *= Parameter.ForkLifetimeScale;
            Fork.currentLifetime = Fork.Lifetime;
            Fork._ObjectData.Health = Fork.Health * Parameter.ForkLifeScale;
            Fork._ObjectData.MaxHealth = Fork.Health * Parameter.ForkLifeScale;

            // The trail is credited to the same owner and origin as its source.
            Fork.Owner = sourceBullet.Owner;
            Fork.Origin = sourceBullet.Origin;

            // Rotate works in local space by default, so the random angle is added to the trail's
            // current rotation.
            Fork.transform.Rotate(new Vector3(UnityEngine.Random.Range(TrailAngle_Min.x, TrailAngle_Max.x), UnityEngine.Random.Range(TrailAngle_Min.y, TrailAngle_Max.y), UnityEngine.Random.Range(TrailAngle_Min.z, TrailAngle_Max.z)));
        }

        public void OnBulletDisableBehavior(BulletScript bullet)
        {

        }
    }

    public override void ModifyBullets(List<BulletScript> launchedBullets)
    {
        for (int i = 0; i < launchedBullets.Count; i++)
        {
            BulletScript bullet = launchedBullets[i];
            BulletTrail behavior = new BulletTrail();
            behavior.Parameter = Parameters;
            behavior.TrailAngle_Min = TrailAngle_Min;
            behavior.TrailAngle_Max = TrailAngle_Max;
            behavior.MaxTrails = MaxTrails;
            behavior.TrailFrequency = TrailFrequency;
            behavior.BulletTemplate = BulletContainer.OriginalBulletPrefab;
            // This overwrites any behavior already on the bullet, so when the fork modifier is
            // also present, only whichever the controller runs later is kept.
            bullet._ForkBehavior = behavior;

        }
    }
}
