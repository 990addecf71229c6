/*
 * Stores, as an asset, one audio library's name and link plus a list of per-clip credits, each
 * with its title, author, link and attribution text.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioAttributionList : ScriptableObject
{
    public string LibraryName;
    public string LibraryURL;
    public List<AudioAttributionEntry> AttributionEntries;
}

[System.Serializable]
public class AudioAttributionEntry  
{
    public AudioClip Reference;
    public string Title;
    public string Author;
    public string URL;
    public string Attribution;
}
