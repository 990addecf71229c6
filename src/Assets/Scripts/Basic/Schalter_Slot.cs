/*
 * Pulls each body with the allowed tag that stays in this 2D trigger a fraction of the way toward
 * the slot's centre on every physics step, and switches the linked Schalter on once that body is
 * within 0.1 units. The Schalter is switched off when such a body leaves.
 */
using Essentials;
using Sollevik.Core.Math;
using UnityEngine;
using UnityEngine.Events;

public class Schalter_Slot : MonoBehaviour
{
    [Range(0f, 1f)]
    public float SnapSpeed = 0.1f;
    public string AllowedTag;
    public Schalter schalter;

    // Start is called before the first frame update
    void Start()
    {
        if(schalter == null)
        {
            schalter = GetComponent<Schalter>();
        }
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.tag != AllowedTag) return;
        // SnapSpeed is the share of the remaining gap closed per call: at 0.1, a body 1 unit away
        // ends up 0.9 units away.
        col.attachedRigidbody.MovePosition(Vector2.Lerp(col.transform.position, transform.position, SnapSpeed));
        if (schalter && !schalter.State && MathUtilities.IsInRange((Vector2)col.transform.position, (Vector2)transform.position, 0.1f)) schalter.Activate();
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.gameObject.tag != AllowedTag) return;
        if (schalter) schalter.Deactivate();
    }
}
