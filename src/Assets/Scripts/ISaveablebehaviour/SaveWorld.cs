/*
 * Saves the current scene under the key WORLD and, on load, asks the scene manager to switch to
 * that stored scene name.
 */
using System.Collections.Generic;
using Sollevik.MasterScene;
using UnityEngine;


public class SaveWorld : SaveableBehaviour {

    
    public override Dictionary<string, object> Save()
    {
        Dictionary<string, object> d = new Dictionary<string, object>();
        d.Add("WORLD", MasterScene_Manager._CurrentScene);
        return d;
    }
    public override void Load(Dictionary<string, object> Information)
    {
        MasterScene_Manager._Instance._ChangeScene(Information["WORLD"] as string);
    }
    
}
