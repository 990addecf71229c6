/*
 * Trigger zone that starts a boss encounter when the player enters it. Entering makes the auto
 * scroller move to the zone's x position, starts the boss event sequence and may switch the music.
 * ReleasePlayer reverses the scroll lock and goes back to the first song.
 */
using UnityEngine;

public class BossZone : TriggerZone
{
    public EventSequence StartBossSequence;
    protected override void ZoneEnter(GameObject other)
    {
        // Only colliders belonging to a Player hierarchy start the encounter.
        if (other.GetComponentInParent<Player>())
        {
            GamePlayStatics.AutoScrollSystem.MoveToTarget = true;
            GamePlayStatics.AutoScrollSystem.TargetPositionX = transform.position.x;

            StartBossSequence._Startsequence();

            // The zone is marked to switch off after this trigger.
            DisableAfterTrigger = true;

            // Random.Range with int bounds excludes the upper bound, so a song from index 2 to
            // SongCount - 1 is picked, and only when at least three songs exist.
            if (SimpleAudioManager.Manager.instance.SongCount > 2)
            {
                SimpleAudioManager.Manager.instance.PlaySong(UnityEngine.Random.Range(2, SimpleAudioManager.Manager.instance.SongCount));
            }
        }
    }

    public void ReleasePlayer()
    {
        GamePlayStatics.AutoScrollSystem.MoveToTarget = false;
        if (SimpleAudioManager.Manager.instance.SongCount > 2)
        {
            SimpleAudioManager.Manager.instance.PlaySong(0);
        }
    }
}
