using TMPro;
using UnityEngine;

public class HODLCredentialInput : MonoBehaviour
{
    public string key;
    TMP_InputField InputEntry;

    // Start is called before the first frame update
    void Start()
    {

        InputEntry = GetComponent<TMP_InputField>();
        // Prefills from PlayerPrefs under key. The field is empty when nothing is stored.
        InputEntry.text = PlayerPrefs.GetString(key, "");
    }

}
