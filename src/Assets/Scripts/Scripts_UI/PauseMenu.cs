/*
 * On Awake, sets the assigned AlphaFade's alpha to zero and deactivates its GameObject, so the
 * pause overlay starts hidden.
 */
using UnityEngine;

using Essentials.UI.UIElements;

namespace Essentials.UI.Screens
{
    public class PauseMenu : MonoBehaviour
    {
        [SerializeField]
        private AlphaFade fader;

        private void Awake()
        {
            fader.SetAlpha(0.0f);
            fader.gameObject.SetActive(false);
        }
    }
}
