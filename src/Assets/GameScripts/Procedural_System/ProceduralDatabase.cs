/*
 * Static store that generates procedural content once per key and shares the resulting meshes. A
 * loaded content either gets stored meshes at once, waits in WaitingList, or becomes the generator
 * of a new entry. When generation ends, the meshes are produced under every waiting content and
 * caller. The generator is then cleaned up and loaded again like any other content.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ProceduralDatabase
{
    //Store all procedural mesh data
    public static Stack<ProceduralContent> UnloadedContent = new Stack<ProceduralContent>();
    /// <summary>
    /// An entry exists from the moment generation is requested, so its presence alone does not mean
    /// meshes are ready.
    /// </summary>
    private static Dictionary<string, ProceduralMeshInformation> ProceduralMeshData = new Dictionary<string, ProceduralMeshInformation>();
    private static Dictionary<string, List<ProceduralContent>> WaitingList = new Dictionary<string, List<ProceduralContent>>();
    /// <summary>
    /// Callers never start generation; they wait until a ProceduralContent with the same key has
    /// produced the data.
    /// </summary>
    private static Dictionary<string, List<ProceduralContentCaller>> WaitingListCaller = new Dictionary<string, List<ProceduralContentCaller>>();

    public static bool _HasProceduralMeshContent(string Key)
    {
        return ProceduralMeshData.ContainsKey(Key);
    }

    public static void _GetProceduralData(string key, ProceduralContentCaller proceduralRoot)
    {

        if (proceduralRoot == null)
            return;

        //Wait for content to be created
        if (ProceduralMeshData.ContainsKey(key))
        {
            if (ProceduralMeshData[key].HasContent)
            {
                produceProceduralContent(ProceduralMeshData[key], proceduralRoot.transform);
            }
            else
            {
                if (!WaitingListCaller.ContainsKey(key))
                    WaitingListCaller[key] = new List<ProceduralContentCaller>();

                WaitingListCaller[key].Add(proceduralRoot);
            }
        }

        //Add to waiting list
        else
        {
            if (!WaitingListCaller.ContainsKey(key))
                WaitingListCaller[key] = new List<ProceduralContentCaller>();

            WaitingListCaller[key].Add(proceduralRoot);
        }
    }

    public static void _GetProceduralData(string key, ProceduralContent proceduralRoot, MonoBehaviour caller)
    {
        //Wait for content to be created
        if (ProceduralMeshData.ContainsKey(key))
        {
            ProceduralMeshInformation info = ProceduralMeshData[key];
            if (info.HasContent && proceduralRoot != null)
            {
                produceProceduralContent(ProceduralMeshData[key], proceduralRoot.transform);
                proceduralRoot.ApplyCustomisation();
            }               
            else
            {
                if (!WaitingList.ContainsKey(key))
                    WaitingList[key] = new List<ProceduralContent>();

                WaitingList[key].Add(proceduralRoot);

                if (info.HasError && proceduralRoot != null)
                {
                    info.IsGenerating = true;
                    info.HasError = false;

                    // Outside play mode no coroutine starts, so the entry stays marked as
                    // generating and later requests only queue.
                    if (Application.isPlaying)
                        caller.StartCoroutine(generateContent(proceduralRoot, key, info, caller));
                }
            }
        }

        //Create a new content (local or global)
        else
        {
            if (!WaitingList.ContainsKey(key))
                WaitingList[key] = new List<ProceduralContent>();

            //Create new data
            ProceduralMeshInformation info = new ProceduralMeshInformation();
            ProceduralMeshData[key] = info;
            info.IsGenerating = true;

            if (Application.isPlaying)
                caller.StartCoroutine(generateContent(proceduralRoot, key, info, caller));
        }
    }

    public static void _DestroyAllProceduralData()
    {
        Debug.Log("Cleared all Procedural Data");

        // Keys are copied first because _DestroyProceduralData removes entries, and changing a
        // Dictionary while enumerating it throws.
        string[] keys = ProceduralMeshData.Keys.ToArray();
        for (int n = 0; n < keys.Length; n++)
            _DestroyProceduralData(keys[n]);

        ProceduralMeshData.Clear();
    }

    public static void _DestroyProceduralData(string key)
    {
        if (ProceduralMeshData.ContainsKey(key))
        {
            ProceduralMeshInformation info = ProceduralMeshData[key];
            //Destroy meshes
            for (int n = 0; n < info.Meshes.Count; n++)
            {
                // Waiting lists are left as they are, and produced objects still point at these
                // destroyed meshes.
                GameObject.DestroyImmediate(info.Meshes[n]);
            }
            info.Meshes.Clear();
            info.Materials.Clear();
            info.HasContent = false;
            info.IsGenerating = false;

            ProceduralMeshData.Remove(key);
        }
    }


    static IEnumerator generateContent(ProceduralContent proceduralContent, string key, ProceduralMeshInformation info, MonoBehaviour caller)
    {
        //Wait a frame to clean up
        yield return null;

        yield return proceduralContent.GenerationFunction();

        if (proceduralContent.hasErrors)
        {
            info.HasError = true;
            info.IsGenerating = false;
            // The waiting list is kept, so the next request for this key sees HasError and
            // restarts generation.
            yield break;

        }

        yield return null;

        if (proceduralContent == null)
        {
            Debug.LogError("Procedural Contant was destroyed during generation");
            info.HasError = true;
            info.IsGenerating = false;
            yield break;
        }

        proceduralContent.CreateProceduralData(info);
        yield return null;
        // From here on, new requests get meshes immediately instead of queuing.
        info.HasContent = true;


        List<ProceduralContent> waitinglist = WaitingList[key];
        for (int n = 0; n < waitinglist.Count; n++)
        {
            if (waitinglist[n] != null)
            {
                produceProceduralContent(info, waitinglist[n].transform);
                waitinglist[n].ApplyCustomisation();
            }
                
            yield return new WaitForFixedUpdate();
        }
        waitinglist.Clear();

        if (WaitingListCaller.ContainsKey(key))
        {
            List<ProceduralContentCaller> waitinglistcaller = WaitingListCaller[key];
            for (int n = 0; n < waitinglistcaller.Count; n++)
            {
                if(waitinglistcaller[n] != null)
                    waitinglistcaller[n].LoadProceduralContent();
                yield return new WaitForFixedUpdate();
            }
            waitinglistcaller.Clear();
        }
        


        info.IsGenerating = false;

        //Clean up
        yield return proceduralContent.CleanUp();

        //Call generation like normal
        UnloadedContent.Push(proceduralContent);
        proceduralContent.LoadProceduralContent(caller);
    }


    static void produceProceduralContent(ProceduralMeshInformation meshInformation, Transform root)
    {
        //Clean up previous entries
        ProceduralContentRoot contentRoot = root.GetComponentInChildren<ProceduralContentRoot>();
        // Destroy is deferred to the end of the frame, so the old root still exists while the new
        // one is built.
        if(contentRoot)
            GameObject.Destroy(contentRoot.gameObject);

        contentRoot = new GameObject("ContentRoot").AddComponent<ProceduralContentRoot>();
        contentRoot.transform.SetParent(root);
        contentRoot.transform.localPosition = Vector3.zero;
        contentRoot.transform.localRotation = Quaternion.identity;
        contentRoot.transform.localScale = Vector3.one;
        contentRoot.gameObject.layer = root.gameObject.layer;

        //Create new meshes
        for (int n = 0; n < meshInformation.Materials.Count; n++)
        {
            MeshRenderer mr = new GameObject("ProceduralMesh").AddComponent<MeshRenderer>();
            mr.transform.SetParent(contentRoot.transform);

            //Set sharedConten
            mr.transform.localPosition = meshInformation.LocalPosition[n];
            mr.transform.localRotation = meshInformation.LocalRotation[n];
            mr.transform.localScale = meshInformation.LocalScale[n];

            mr.sharedMaterial = meshInformation.Materials[n];
            mr.gameObject.AddComponent<MeshFilter>().sharedMesh = meshInformation.Meshes[n];
            mr.gameObject.layer = root.gameObject.layer;
        }
    }
}
