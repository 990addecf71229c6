/*
 * Shows one of two child visuals depending on whether this object's layer is in the friendly mask.
 * Both are hidden on enable, and Check runs a moment later. It turns on the friendly visual for
 * friendly layers and the enemy visual otherwise, falling back to the friendly one when no enemy
 * object is set.
 */
using UnityEngine;
using ThisOtherThing.UI.Shapes;

public class FriendFoeDifference : MonoBehaviour
{
    public GameObject friendly;
    public GameObject enemy;
    public LayerMask friendlyfilter;
    public LayerMask enemyfilter;

    void OnEnable()
    {
        if (enemy)
        {
            enemy.SetActive(false);
        }
        if (friendly)
        {
            friendly.SetActive(false);
        }
        // The test is delayed by 0.01 seconds so that a layer assigned after the object is
        // enabled, as SetLayer can do on a launched bullet, is the one tested.
        Invoke("Check", 0.01f);
    }

    void Check()
    {
        // Tests one bit of the mask; for example, layer 28 passes only if bit 1 << 28 is set in
        // friendlyfilter.
        if ((friendlyfilter.value & (1 << this.gameObject.layer)) != 0)
        {
            if (friendly)
            {
                friendly.SetActive(true);
            }
        }
        else
        {
            if (enemy)
            {
                enemy.SetActive(true);
                return;
            }
            if (friendly)
            {
                friendly.SetActive(true);
            }
        }
    }
}
