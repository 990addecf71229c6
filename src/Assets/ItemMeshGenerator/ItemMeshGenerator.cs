/*
 * Groups item attachments by item name and merges each group's meshes through one combiner per
 * name. AddItem and RemoveItem only edit the per-name lists, and nothing is redrawn until
 * UpdateItemMesh is called for that name. UpdateItemMesh finds or creates a single cluster child
 * and finds or creates the name's combiner under it. It then hides each attachment's own renderer
 * and hands all their meshes, with one material, to that combiner.
 */
using UnityEngine;
using System.Collections.Generic;
using Sollevik.Core.LMS;
using Sollevik.CrystalGenerator;

public class ItemMeshGenerator : MonoBehaviour
{

    public Dictionary<string, List<ItemAttachmentInfo>> components = new Dictionary<string, List<ItemAttachmentInfo>>();
    public Dictionary<string,LargeMeshCombiner> combiners = new Dictionary<string, LargeMeshCombiner>();
    public float Scale = 1f;

    /// <summary>
    /// A null target just returns. A name never passed to AddItem or RemoveItem has no list, so the
    /// components lookup below throws.
    /// </summary>
    public void UpdateItemMesh(string target)
    {
        if (target == null)
            return;
        ItemMeshCluster cluster = GetComponentInChildren<ItemMeshCluster>();
        if (!cluster)
        {
            cluster = new GameObject("_ITEMMESH")
                .AddComponent<ItemMeshCluster>();
            cluster.transform.SetParent(transform);
            cluster.transform.localPosition = Vector3.zero;
            cluster.transform.localRotation = Quaternion.identity;
        }
        
        LargeMeshCombiner Combiner = null;
        if (!combiners.ContainsKey(target))
        {
            Combiner = new GameObject("_" + target).AddComponent<LargeMeshCombiner>();
            Combiner.MaxVertex = 6000;
            Combiner.transform.SetParent(cluster.transform);
            Combiner.transform.localPosition = new Vector3();
            Combiner.transform.localRotation = Quaternion.identity;
            Combiner.transform.localScale = Vector3.one;
            combiners[target] = Combiner;
        }

		// Combiners stay in the dictionary across calls, so repeated updates for one name reuse
		// the same object.
		Combiner = combiners[target];

		//Add attachments to the combiners
		List<ItemAttachmentInfo> components = this.components[target];
        CombineInstance[] instances = new CombineInstance[components.Count];

        for (int i = 0; i < components.Count; i++)
        {
            ItemAttachmentInfo info = components[i];

            //Disable renderer
            info.renderer.enabled = false;
            // The attachment's own renderer stays off from here on, so its mesh is drawn only as
            // part of the combined result.
            Mesh m = info.filter.sharedMesh;
            Transform Inst = info.filter.transform;

			//Determine data
			Vector3 position = info.ItemAttachment.localPosition + Inst.localPosition;
			// Together with the position sum above, transforms combine channel by channel:
			// positions add, rotations multiply and scales multiply per axis. For example, an
			// attachment at (0,1,0) holding a mesh at (0,0.5,0) gives (0,1.5,0).
			Quaternion rotation = info.ItemAttachment.localRotation * Inst.localRotation;
			Vector3 scale = Vector3.Scale(info.ItemAttachment.localScale, Inst.localScale);
			

            //CrystalInstance-package
            CrystalInstance crystal = new CrystalInstance(m, position, rotation, scale);
            instances[i] = crystal.GetCombineInstance();
        }

        if (components.Count > 0)
        {
            // Every instance takes the first component's shared material. A list emptied by
            // RemoveItem reaches the else branch and resets the combiner instead of throwing.
            Material mat = components[0].renderer.sharedMaterial;
            Combiner.SetMaterial(mat);
            Combiner.CombineMesh(instances, true);
        }
        else
        {
            Combiner.Reset();
        }
    }

	public void AddItem(string ItemName, ItemAttachmentInfo info)
	{
		if (ItemName == null)
			return;
		if (!components.ContainsKey(ItemName))
			components[ItemName] = new List<ItemAttachmentInfo>();
		components[ItemName].Add(info);
	}

	public void RemoveItem(string ItemName, ItemAttachmentInfo info)
	{
		if (ItemName == null)
			return;
		if (!components.ContainsKey(ItemName))
			components[ItemName] = new List<ItemAttachmentInfo>();
		components[ItemName].Remove(info);
	}
}
