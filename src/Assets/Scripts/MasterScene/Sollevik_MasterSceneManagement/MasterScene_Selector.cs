/*
 * An asset that holds one scene name, which MasterScene_Manager._ChangeScene loads by that name.
 */
using UnityEngine;
namespace Sollevik.MasterScene
{
    [CreateAssetMenu(fileName = "MasterScene_Selector", menuName = "Sollevik/MasterScene Selector")]
    public class MasterScene_Selector : ScriptableObject
    {
        public string SceneName;
    }
}
