/*
 * Generates voxel content in stages spread over physics steps. Each VoxelGenerator builds a block
 * with hulls hidden and hull updates locked. GenerationSequence then runs one event at a time, and
 * each event waits until no voxel tree is dirty. Each generator is then rebuilt and unlocked in
 * turn, and the original transform is restored. A disabled object before or after generation sets
 * hasErrors.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sollevik.Core.SollevikAttributes;
using Sollevik.VoxelGen;
using Sollevik.VoxelGen.Generators;
using Sollevik.VoxelGen.Visualisation;
using Sollevik.Metaball;
using UnityEngine.Events;

public class ProceduralContent_Voxel : ProceduralContent
{
    public List<UnityEvent> GenerationSequence = new List<UnityEvent>();

    protected override IEnumerator Generate()
    {

        // hasErrors makes the database mark the key's data as failed, so a later request for that
        // key retries generation.
        if(!this.gameObject.activeSelf || !this.gameObject.activeInHierarchy)
        {
            Debug.Log("Generation skipped due to disabled object:" + this.gameObject.name);
            hasErrors = true;
            yield break;
        }

        //Move the current content to a location such that it doesnt overlap with another object
        Transform currentparent = this.transform.parent;
        Quaternion rotation = this.transform.localRotation;
        Vector3 scale = this.transform.localScale;
        Vector3 position = this.transform.localPosition;
        // Detaching keeps the world position, so only rotation and scale are reset; the saved
        // local values restore the object exactly afterwards.
        this.transform.SetParent(null);
        this.transform.rotation = Quaternion.identity;
        this.transform.localScale = Vector3.one;        

        //Get objects
        VoxelGenerator[] generators = this.GetComponentsInChildren<VoxelGenerator>();

        //Disable visual hulls
        BasicNativeVisualHull[] hulls = this.GetComponentsInChildren<BasicNativeVisualHull>();
        for (int n = 0; n < hulls.Length; n++)
            hulls[n].Invisible = true;


        //Generate terrain blocks
        for (int n = 0; n < generators.Length; n++)
        {
            generators[n].GenerateBlock();
            generators[n].LockHullUpdates = true;
        }

        //Execute event sequence in layers, 1 per frame
        for (int e = 0; e < GenerationSequence.Count; e++)
        {
            GenerationSequence[e].Invoke();
            // One fixed step passes before the dirty check, giving other scripts time to mark
            // trees dirty.
            yield return new WaitForFixedUpdate();

            //Wait for update to trigger by other scripts
            for (int n = 0; n < generators.Length; n++)
            {
                while (generators[n].VoxelTreeDirty)
                    yield return new WaitForFixedUpdate();

            }
        }


        //Generate final terrain block
        for (int n = 0; n < generators.Length; n++)
        {
            generators[n].Rebuild();
            generators[n].LockHullUpdates = false;

            // Generators finish one at a time: each must be idle, plus one extra step, before the
            // next rebuild starts.
            while (!generators[n].IsIdle)
            {
                yield return new WaitForFixedUpdate();
            }
            yield return new WaitForFixedUpdate();
        }


        //Move back
        this.transform.SetParent(currentparent);
        this.transform.localScale = scale;
        this.transform.localRotation = rotation;
        this.transform.localPosition = position;

        //Check of we still have a valid object
        if (!this.gameObject.activeSelf || !this.gameObject.activeInHierarchy)
        {
            hasErrors = true;
        }
    }

    public override IEnumerator CleanUp()
    {

        VoxelGenerator[] generators = this.GetComponentsInChildren<VoxelGenerator>();
        for (int n = 0; n < generators.Length; n++)
        {
            generators[n].CleanUp();
        }

        yield return null;
    }


}
