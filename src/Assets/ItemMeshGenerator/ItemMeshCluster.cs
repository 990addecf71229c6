/*
 * Marker component for the child object that groups per-item mesh combiners.
 */
using UnityEngine;

public class ItemMeshCluster : MonoBehaviour {

}
