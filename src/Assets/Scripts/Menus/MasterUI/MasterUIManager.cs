/*
 * Opens and closes UI panels by string key through one static manager. MasterUIManager.Start
 * stores itself as the static instance and collects every IMasterUIElement below it, inactive ones
 * included, into a list and a key dictionary. The static Show, Hide and IsVisible methods look the
 * key up and delegate, or log an error when it is unknown. MasterUICaller only forwards, taking
 * either a raw key or a MasterUI_Selector asset's UIKey. Every static call needs Start to have run
 * first, because the instance and the dictionary are unset before it.
 */
using Sollevik.Core.SollevikAttributes;
using System.Collections.Generic;
using UnityEngine;

public class MasterUICaller : MonoBehaviour
{
    public static void ShowUIElement(string UIKey)
    {
        MasterUIManager.ShowUIElement(UIKey);
    }

    public static void HideUIElement(string UIKey)
    {
        MasterUIManager.HideUIElement(UIKey);
    }

    public static void ShowUIElement(MasterUI_Selector UIKey)
    {
        MasterUIManager.ShowUIElement(UIKey.UIKey);
    }

    public static void HideUIElement(MasterUI_Selector UIKey)
    {
        MasterUIManager.HideUIElement(UIKey.UIKey);
    }

    public static void HideAllUIElements()
    {
        MasterUIManager.HideAllUIElements();
    }
}

public class MasterUIElement : MonoBehaviour, IMasterUIElement
{
    /// <summary>
    /// The interface key is the inspector-set Key, so the string used at call sites must match this
    /// field exactly.
    /// </summary>
    string IMasterUIElement.UIKey => Key;
    public string Key;
    public Essentials.UI.UIElements.AlphaFade fader;
    /// <summary>
    /// Reports activeInHierarchy, so an inactive parent makes this false whatever the fader's
    /// state.
    /// </summary>
    public bool IsVisible => gameObject.activeInHierarchy;
    public void Show()
    {
        fader.Show();
    }

    public void Hide()
    {
        fader.Hide();
    }
}

public class MasterUIManager : MonoBehaviour
{
    public List<IMasterUIElement> UIElements;

    [ButtonAttribute("Create Selectors")]
    public bool createSelectors;
    private Dictionary<string, IMasterUIElement> UIElementDictionary;

    //SINGLETON
    private static MasterUIManager instance;
    /// <summary>
    /// The createSelectors flag acts as an inspector button: it is checked when gizmos draw and
    /// reset at once, so each tick runs CreateSceneSelectors a single time.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (createSelectors)
        {
            createSelectors = false;
            CreateSceneSelectors();
        }
    }
    void Start()
    {
        instance = this;
        UIElements = new List<IMasterUIElement>(GetComponentsInChildren<IMasterUIElement>(true));
        UIElementDictionary = new Dictionary<string, IMasterUIElement>();

        for (int i = 0; i < UIElements.Count; i++)
        {
            // With duplicate keys the later element overwrites the earlier one here, but both stay
            // in UIElements, so HideAllUIElements still reaches both.
            UIElementDictionary[UIElements[i].UIKey] = UIElements[i];
        }
    }

    public static void ShowUIElement(string UIKey)
    {
        if (instance.UIElementDictionary.TryGetValue(UIKey, out IMasterUIElement Element))
        {
            Element.Show();
        }
        else
        {
            Debug.LogError("UI Element with " + UIKey + " does not exist!");
        }
    }

    public static void HideUIElement(string UIKey)
    {
        if (instance.UIElementDictionary.TryGetValue(UIKey, out IMasterUIElement Element))
        {
            Element.Hide();
        }
        else
        {
            Debug.LogError("UI Element with " + UIKey + " does not exist!");
        }
    }

    public static void HideAllUIElements()
    {
        foreach (IMasterUIElement UIElement in instance.UIElements)
        {
            UIElement.Hide();
        }
    }

    public static bool IsVisible(string UIKey)
    {
        if (instance.UIElementDictionary.TryGetValue(UIKey, out IMasterUIElement Element))
        {
            return Element.IsVisible;
        }
        else
        {
            Debug.LogError("UI Element with " + UIKey + " does not exist!");
            // An unknown key counts as not visible after the error is logged.
            return false;
        }
    }

    public void CreateSceneSelectors()
    {
    }
}


public class MasterUI_Selector : ScriptableObject
{
    public string UIKey;


}
