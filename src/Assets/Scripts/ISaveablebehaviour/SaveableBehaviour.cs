/*
 * Base for components the save system stores: on Start each registers under its ID string, and
 * subclasses override Save and Load.
 */
using System.Collections.Generic;
using UnityEngine;


public class SaveableBehaviour : MonoBehaviour
{

    public UniqueId ID;

    private void Start()
    {
        SaveSystem.getSingleton.SaveableBehaviourMap[ID] = this;
    }


    public virtual void Load(Dictionary<string, object> Information)
    {

    }
    public virtual Dictionary<string, object> Save()
    {
        return new Dictionary<string, object>();
    }
}
