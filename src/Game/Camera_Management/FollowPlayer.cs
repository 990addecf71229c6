/*
 * Moves the object toward the current player every physics step, then adds a fixed Offset. It does
 * nothing while there is no player.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour
{
    public float lerpSpeed = 1f;
    public Vector3 Offset;

    void Start()
    {
        
    }

    private void FixedUpdate()
    {
        if (Player._Current == null)
        {
            return;
        }

        // lerpSpeed is a fraction of the gap covered per fixed step and is not scaled by time; a
        // value of 1 jumps straight to the player.
        var lerpedpos = Vector3.Lerp(transform.position, Player._Current.transform.position, lerpSpeed);

        // On any axis where Offset is nonzero, smoothing is skipped and the camera locks to the
        // player exactly; for example, Offset (0, 10, -10) tracks y and z rigidly and smooths only
        // x.
        if (Offset.x != 0)
        {
            lerpedpos.x = Player._Current.transform.position.x;
        }

        if (Offset.y != 0)
        {
            lerpedpos.y = Player._Current.transform.position.y;
        }

        if (Offset.z != 0)
        {
            lerpedpos.z = Player._Current.transform.position.z;
        }

        transform.position = Offset + lerpedpos;
    }
}
