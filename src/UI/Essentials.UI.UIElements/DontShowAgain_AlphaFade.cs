using UnityEngine;

namespace Essentials.UI.UIElements
{
    // A panel that the player can ask not to be shown again: the choice is kept in PlayerPrefs under the panel's key,
    // and logging out clears the choices of every such panel.
    public class DontShowAgain_AlphaFade : AlphaFade
    {
        const string Prefix = "DontShowAgain_";
        public string Key;

        public override void Show()
        {
            if (PlayerPrefs.GetInt(Prefix + Key, 0) == 1)
                return;
            base.Show();
        }

        public void DontShowAgain()
        {
            PlayerPrefs.SetInt(Prefix + Key, 1);
            Hide();
        }

        public static void ClearDontShowOptions()
        {
            foreach (var panel in FindObjectsOfType<DontShowAgain_AlphaFade>(true))
                PlayerPrefs.DeleteKey(Prefix + panel.Key);
        }
    }
}
