/*
 * The button toggles the first-person object on and off; that object starts hidden once Start has
 * run.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraSystem : MonoBehaviour
{
    public Button ToggleCameraButton;
    public GameObject FirstPerson;

    void Start()
    {
        ToggleCameraButton.onClick.AddListener(() =>
        {
            FirstPerson.SetActive(!FirstPerson.activeSelf);
        });
        FirstPerson.SetActive(false);
    }
}
