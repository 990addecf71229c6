/*
 * Marks a place where an object can be created. IsValid rejects the spot when RequiresClearSpace
 * is set and a collider on ClearSpaceCheckMask lies within ClearSpaceSize. SpawnObject copies a
 * prefab here, parents it to this point, activates it and starts every SpawnEffect inside it.
 * Gizmos draw the check radius and the local axes in the editor.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public bool RequiresClearSpace = true;
    public float ClearSpaceSize = 5f;
    /// <summary>
    /// int.MaxValue sets bits 0 to 30, so by default the check covers every layer except 31.
    /// </summary>
    public LayerMask ClearSpaceCheckMask = int.MaxValue;

    public bool IgnoreZCoordinate = true;
    public bool ZeroZCoordinate = true;

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.gray;
        Gizmos.DrawWireSphere(transform.position, ClearSpaceSize);

        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position + transform.right * ClearSpaceSize);
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(transform.position, transform.position + transform.up * ClearSpaceSize);
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * ClearSpaceSize);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position + transform.right * ClearSpaceSize);
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(transform.position, transform.position + transform.up * ClearSpaceSize);
    }

    public virtual bool IsValid()
    {
        if (RequiresClearSpace)
            if (Physics.OverlapSphere(transform.position, ClearSpaceSize, ClearSpaceCheckMask).Length != 0)
                return false;
        
        return true;
    }

    public virtual GameObject SpawnObject(GameObject prefab)
    {
        if (prefab == null)
            return null;

        GameObject newobj = Instantiate(prefab);
        Vector3 spawnpos = transform.position;

        // This branch reads transform.parent, so the point needs a parent. When both flags are
        // set, ZeroZCoordinate runs second and wins, giving z = 0.
        if (IgnoreZCoordinate)
            spawnpos.z = transform.parent.position.z;

        if(ZeroZCoordinate)
            spawnpos.z = 0;

        newobj.transform.position = spawnpos;
        newobj.transform.rotation = transform.rotation;
        newobj.transform.rotation = transform.rotation;

        newobj.transform.SetParent(transform);
        // Activating here also wakes prefabs stored inactive, such as SpawnModule candidates that
        // its Start switched off.
        newobj.SetActive(true);

        SpawnEffect[] effects = newobj.GetComponentsInChildren<SpawnEffect>();

        foreach(SpawnEffect effect in effects)
        {
            // _Spawn starts a coroutine, so it has to run after the object has been activated.
            effect._Spawn();
        }

        return newobj;
    }
}
