/*
 * Drives an AlphaFade panel through its fade calls and checks the CanvasGroup alpha and active
 * flag they leave, moving time with EngineLoop between steps. The second test sets StartDisabled
 * inside the scene builder, before the panel wakes, then replaces text in a child label.
 */
using Essentials.UI.UIElements;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AlphaFadeTests : EngineTest
    {
        [Fact]
        public void Show_hide_toggle_and_the_instant_variants_move_alpha_and_the_active_state()
        {
            AlphaFade panel = null;
            LoadScene("Panel", () => panel = Add<AlphaFade>("Panel"));
            var group = panel.GetComponent<CanvasGroup>();

            panel.Show();
            Assert.InRange(group.alpha, 0f, 0.05f);
            // Show starts from an alpha near 0; 0.375 s later the expected alpha is about 0.5, and
            // by 0.875 s in all it has reached 1.
            EngineLoop.Run(0.375f);
            Assert.InRange(group.alpha, 0.45f, 0.55f);
            EngineLoop.Run(0.5f);
            Assert.Equal(1f, group.alpha);

            panel.Toggle();
            EngineLoop.Run(0.9f);
            Assert.False(panel.gameObject.activeSelf);
            Assert.Equal(0f, group.alpha);

            panel.Hide(); // inactive: only the alpha is set
            panel.ShowInstant();
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal(1f, group.alpha);
            panel.HideInstant();
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal(0f, group.alpha);
        }

        [Fact]
        public void StartDisabled_hides_it_on_awake_and_ReplaceText_works_on_the_original_texts()
        {
            AlphaFade panel = null;
            TextMeshProUGUI label = null;
            LoadScene("Panel", () =>
            {
                panel = Add<AlphaFade>("Panel");
                panel.StartDisabled = true;
                label = Add<TextMeshProUGUI>("Label", panel.transform);
                label.text = "Energy: {energy}";
            });
            Assert.False(panel.gameObject.activeSelf);
            Assert.Equal(0f, panel.GetComponent<CanvasGroup>().alpha);

            panel.ReplaceText("{energy}", "5");
            Assert.Equal("Energy: 5", label.text);
            // Replacing the same token again still works although the label already reads "Energy:
            // 5", so each replacement starts from the label's first text and not from its current
            // one.
            panel.ReplaceText("{energy}", "7");
            Assert.Equal("Energy: 7", label.text);
        }
    }
}
