/*
 * Gives each controller subclass a type-keyed static cache. The first lookup, or one after the
 * cached object was destroyed, searches the scene with FindObjectOfType and stores the result;
 * when nothing was ever found it returns null.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class GameSystemController : MonoBehaviour
{
    public HUD _HUD { get => HUD.GetSingleton; }

    static Dictionary<Type,GameSystemController> gameSystemController = new Dictionary<Type, GameSystemController>();

    public static T GetInstance<T>() where T : GameSystemController
    {
        if (!gameSystemController.ContainsKey(typeof(T)) || gameSystemController[typeof(T)] == null)
        {
            T system = GameObject.FindObjectOfType<T>();
            if (system)
            {
                gameSystemController[typeof(T)] = system;
            }
        }

        if(gameSystemController.ContainsKey(typeof(T))) {
            return (T)gameSystemController[typeof(T)];
        }
        else {  return null; }
    }
}
