// The host's part of the rosary's scenes (the author's prayer app beside the game): its own master scene with the scene
// manager, the main menu that chooses a rosary and its prayer (RosarySettings), and the prayer scene with both rosaries, the
// camera and the prayer's panels; and what the user does there: prays the chosen prayer to its end, pressing its buttons.
using System;
using System.Collections;
using System.Linq;
using Essentials.UI.UIElements;
using Sollevik.MasterScene;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static RosarySettings;

namespace Host
{
    public static partial class Scenes
    {
        public const string RosaryMaster = "Rosary_Master", RosaryMenu = "Rosary_MainMenu", RosaryPrayer = "Rosary_Prayer";

        // The scene that the rosary's master changes to first: its main menu, or a rosary scene started on its own.
        static string rosaryStart = RosaryMenu;

        static void RegisterRosary()
        {
            EngineLoop.RegisterScene(RosaryMaster, BuildRosaryMaster);
            EngineLoop.RegisterScene(RosaryMenu, () => RosaryScene(RosaryMenu, BuildRosaryMenu));
            EngineLoop.RegisterScene(RosaryPrayer, () => RosaryScene(RosaryPrayer, BuildRosaryPrayer));
        }

        // A rosary scene loaded while no master runs (as by --scene) loads the rosary's master scene, which changes to it.
        static void RosaryScene(string name, Action build)
        {
            if (MasterScene_Manager._Instance) { build(); return; }
            Debug.Log($"[host] {name} on its own: loading {RosaryMaster} first");
            rosaryStart = name;
            SceneManager.LoadScene(RosaryMaster);
        }

        static void BuildRosaryMaster()
        {
            var master = new GameObject("MasterScene_Manager");
            master.AddComponent<MasterScene_Manager>();
            master.AddComponent<HostRosaryFlow>().First = rosaryStart;
            rosaryStart = RosaryMenu;
        }

        // The menu's buttons: each chooses a mode, a rosary and a prayer, then changes to the prayer scene.
        static void BuildRosaryMenu()
        {
            var canvas = new GameObject("RosaryMenu", typeof(RectTransform));
            foreach (var (label, mode, rosary, prayer) in new[] {
                ("Rosenkranz beten", RosaryMode.Prayer, PrayerObject.StandardRosary, "Rosenkranz"),
                ("Sieben-Schmerzen-Rosenkranz beten", RosaryMode.Prayer, PrayerObject.SevenPainsRosary, "SiebenSchmerzenRosenkranz"),
                ("Rosenkranz betrachten", RosaryMode.Viewer, PrayerObject.StandardRosary, null),
                ("Sieben-Schmerzen-Rosenkranz betrachten", RosaryMode.Viewer, PrayerObject.SevenPainsRosary, null) })
            {
                var button = Child(canvas, label, typeof(RectTransform)).AddComponent<Button>();
                Label<TextMeshProUGUI>(button.gameObject, "Text", label);
                button.onClick.AddListener(() =>
                {
                    (PrayingMode, PrayingObject, PrayerName) = (mode, rosary, prayer);
                    MasterScene_Manager._Instance._ChangeScene(RosaryPrayer);
                });
            }
            Child(canvas, "Latein", typeof(RectTransform)).AddComponent<Toggle>().onValueChanged.AddListener(on => IsLatin = on);
        }

        static void BuildRosaryPrayer()
        {
            var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            camera.transform.position = new Vector3(0, 0, -10);
            var prayer = new GameObject("RosaryPrayingController").AddComponent<RosaryPrayingController>();
            prayer.MainCamera = camera.GetComponent<Camera>();
            prayer.StandardRosary = BuildRosary("StandardRosary", "Kreuz", "Perle", 6);
            prayer.SevenPainsRosary = BuildRosary("SevenPainsRosary", "Medaille", "Schmerz", 8);

            var canvas = new GameObject("RosaryCanvas", typeof(RectTransform));
            var panel = (prayer.PrayerPanel = Child(canvas, "PrayerPanel", typeof(RectTransform)).AddComponent<AlphaFade>()).gameObject;
            prayer.TitleText = Label<TextMeshProUGUI>(panel, "Title");
            TextWriterEffect Writer(string name)
            {
                var writer = Label<TextWriterEffect>(panel, name);
                writer.textField = writer.GetComponent<TextMeshProUGUI>();
                return writer;
            }
            (prayer.PrayerText, prayer.SuffixText, prayer.PostPrayerText) = (Writer("PrayerText"), Writer("SuffixText"), Writer("PostPrayerText"));
            prayer.PrayerStepButton = Child(panel, "StepButton", typeof(RectTransform)).AddComponent<Button>();
            prayer.PrayerStepButtonText = Label<TextMeshProUGUI>(prayer.PrayerStepButton.gameObject, "Text");
            prayer.PrayerStepButton.onClick.AddListener(prayer.FinishPrayerStep);

            var pages = prayer.Pageturner = Child(panel, "PageTurn", typeof(RectTransform), typeof(AlphaFade)).AddComponent<PageTurn>();
            Button PageButton(string name) => Child(pages.gameObject, name, typeof(RectTransform)).AddComponent<Button>();
            (pages.PreviousButton, pages.NextButton, pages.PageButtonTemplate) = (PageButton("Previous"), PageButton("Next"), PageButton("Page"));
            pages.PageLabel = Label<TextMeshProUGUI>(pages.gameObject, "PageLabel");

            // The viewer: a button that puts the beads back, and a toggle for dragging them.
            var viewer = (prayer.ViewerPanel = Child(canvas, "ViewerPanel", typeof(RectTransform)).AddComponent<AlphaFade>()).gameObject;
            var reset = Child(viewer, "Reset", typeof(RectTransform)).AddComponent<Button>();
            var physics = Child(viewer, "Physics", typeof(RectTransform)).AddComponent<Toggle>();
            physics.isOn = true;
            foreach (var rosary in new[] { prayer.StandardRosary, prayer.SevenPainsRosary })
            {
                reset.onClick.AddListener(() => rosary.ResetPosition(1f));
                physics.onValueChanged.AddListener(rosary.UsePhysics);
            }
        }

        // A rosary of beads on a ring, the first (the cross or the medal) its root; each bead's index is its place in the
        // list, as RosaryObject's editor gizmo serializes it.
        static RosaryObject BuildRosary(string name, string first, string bead, int count)
        {
            var rosary = new GameObject(name).AddComponent<RosaryObject>();
            for (int i = 0; i < count; i++)
            {
                var element = Child(rosary.gameObject, i == 0 ? first : bead + " " + i, typeof(Rigidbody), typeof(SphereCollider), typeof(Physics_ObjectDrag)).AddComponent<RosaryElement>();
                element.GetComponent<Rigidbody>().useGravity = false;
                float angle = i * 2 * Mathf.PI / count;
                element.transform.localPosition = new Vector3(Mathf.Sin(angle), -Mathf.Cos(angle)) * 1.5f;
                element.PrayerSequenceIndex = i;
                rosary.RosaryElements.Add(element);
            }
            rosary.RootElement = rosary.RosaryElements[0];
            return rosary;
        }
    }

    /// <summary>What the user does in the rosary app: in the main menu chooses the rosary's prayer; in the prayer scene follows
    /// the prayer, turning its extra pages and pressing its button at each step; at its end returns to the main menu.</summary>
    public class HostRosaryFlow : MonoBehaviour
    {
        public string First;

        IEnumerator Start()
        {
            if (First == Scenes.RosaryPrayer && PrayerName == null)
            {
                Debug.Log("[host] no choice of the main menu: praying the Rosenkranz, as its first button chooses");
                (PrayingMode, PrayingObject, PrayerName) = (RosaryMode.Prayer, PrayerObject.StandardRosary, "Rosenkranz");
            }
            MasterScene_Manager._Instance._ChangeScene(First);
            yield return new WaitUntil(() => MasterScene_Manager._CurrentScene == First);
            if (First == Scenes.RosaryMenu)
            {
                yield return new WaitForSeconds(1.5f);
                Debug.Log("[host] the rosary's main menu: pressing \"Rosenkranz beten\"");
                GameObject.Find("Rosenkranz beten").GetComponent<Button>().onClick.Invoke();
                yield return new WaitUntil(() => MasterScene_Manager._CurrentScene == Scenes.RosaryPrayer);
            }
            var prayer = FindObjectOfType<RosaryPrayingController>();
            if (PrayingMode == RosaryMode.Viewer)
            {
                Debug.Log($"[host] viewer mode: the {prayer.ActivePrayerObject.name} and the viewer panel, no prayer panel");
                Application.Quit();
                yield break;
            }
            var (button, text, pages) = (prayer.PrayerStepButton, prayer.PrayerStepButtonText, prayer.Pageturner);
            Debug.Log($"[host] praying {PrayerName}{(IsLatin ? " in Latin" : "")} on the {prayer.ActivePrayerObject.name}");
            yield return new WaitUntil(() => prayer.PrayerText.IsWriting);
            while (text.text != "Gebet beenden")
            {
                string title = prayer.TitleText.text;
                yield return new WaitForSeconds(1.2f); // the camera moves to the step's bead
                var camera = prayer.MainCamera.transform.position;
                var bead = FindObjectsOfType<RosaryElement>().OrderBy(b => (b.transform.position - b.FocusDistance * Vector3.forward - camera).sqrMagnitude).First();
                Debug.Log($"[host] {title}: the camera on bead {bead.PrayerSequenceIndex} ({bead.name})");
                while (pages.gameObject.activeSelf && pages.NextButton.interactable)
                {
                    yield return new WaitUntil(() => !prayer.PrayerText.IsWriting);
                    yield return new WaitForSeconds(1f); // reading the page
                    string page = pages.PageLabel.text;
                    pages.NextButton.onClick.Invoke();
                    yield return new WaitUntil(() => pages.PageLabel.text != page);
                    Debug.Log($"[host]   turning to page {pages.PageLabel.text}: {prayer.TitleText.text}");
                }
                yield return new WaitUntil(() => button.interactable);
                Debug.Log($"[host]   pressing \"{text.text}\"");
                button.onClick.Invoke();
                yield return new WaitUntil(() => !button.interactable || text.text == "Gebet beenden");
            }
            Debug.Log("[host] the prayer is over: pressing \"Gebet beenden\"");
            button.onClick.Invoke();
            yield return new WaitUntil(() => MasterScene_Manager._CurrentScene == Scenes.RosaryMenu);
            Debug.Log("[host] back in the rosary's main menu");
            Application.Quit();
        }
    }
}
