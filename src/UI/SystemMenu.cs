/*
 * Keeps a static handle to the settings menu and hides it on Awake. ToggleMenues shows one
 * sub-panel by index and hides the rest.
 */
using UnityEngine;
using UnityEngine.UI;

public class SystemMenu : MonoBehaviour
{
    public static SystemMenu Instance;
    public SystemAudio audiosettings;
    public GameObject[] Menues;

    void Awake()
    {
        Instance = this;

        gameObject.SetActive(false);
    }

    public void ToggleMenues(int Menue)
    {
        for(int i = 0; i < Menues.Length; i++)
        {
            // An index outside the array hides every panel.
            if (i == Menue)
            {
                Menues[i].SetActive(true);
            }
            else
            {
                Menues[i].SetActive(false);
            }
        }
    }
}
