// The host's part of the scenes: Unity would build these objects from the scene files and fill their inspector values.
// Here each scene is code registered under its name in the engine stand-in's scene list.
using System.Collections;
using System.Linq;
using Essentials.UI.Screens;
using Essentials.UI.UIElements;
using Sollevik.MasterScene;
using Sollevik.MasterScene.WorldManager;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Host
{
    public static class Scenes
    {
        public const string Master = "MasterScene";
        public const string FirstLevel = "Level_01";

        /// <summary>Adds the game's scenes to the build settings' list; the master scene comes first.</summary>
        public static void Register()
        {
            EngineLoop.RegisterScene(Master, BuildMasterScene);
            EngineLoop.RegisterScene(FirstLevel, BuildFirstLevel);
        }

        public static MasterScene_Selector Selector(string sceneName)
        {
            var selector = ScriptableObject.CreateInstance<MasterScene_Selector>();
            selector.name = sceneName;
            selector.SceneName = sceneName;
            return selector;
        }

        static GameObject Child(GameObject parent, string name, params System.Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent) go.transform.SetParent(parent.transform, false);
            return go;
        }

        // The persistent scene: the scene manager, the world state, the screens and the transition visuals.
        static void BuildMasterScene()
        {
            var managers = new GameObject("MasterScene_Manager");
            managers.AddComponent<MasterScene_Manager>();
            managers.AddComponent<WorldManager>();

            var canvas = new GameObject("Canvas", typeof(RectTransform));
            var root = canvas.AddComponent<UIRoot>();
            root.Background = Child(canvas, "Background", typeof(RectTransform)).AddComponent<AlphaFade>();

            var splash = Child(canvas, "SplashScreen", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<SplashScreen>();
            splash.ScreenType = UIScreenType.Clear;
            splash.Duration = 1.5f;
            Child(splash.gameObject, "Logo", typeof(RectTransform)).AddComponent<TextMeshProUGUI>().text = "IXRATOR";

            var mainMenu = Child(canvas, "MainMenuScreen", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<MainMenuScreen>();
            mainMenu.ScreenType = UIScreenType.MainMenu;
            var play = Child(mainMenu.gameObject, "PlayButton", typeof(RectTransform)).AddComponent<Button>();
            var firstLevel = Selector(FirstLevel);
            play.onClick.AddListener(() => MasterScene_Manager._Instance._ChangeScene(firstLevel));
            play.onClick.AddListener(root.DisableAllScreens);

            var pause = Child(canvas, "PauseMenu", typeof(RectTransform));
            var pauseFader = Child(pause, "PausePanel", typeof(RectTransform)).AddComponent<AlphaFade>();
            SetField(pause.AddComponent<PauseMenu>(), "fader", pauseFader);

            var showSplash = canvas.AddComponent<ShowScreen>();
            showSplash.ScreenToShow = splash;
            showSplash.ShowOnEnable = true;

            var transition = new GameObject("Transition", typeof(RectTransform));
            transition.AddComponent<Image>().color = new Color(0, 0, 0, 0);
            transition.AddComponent<TransistionFade>();
            Child(transition, "Spinner", typeof(RectTransform)).AddComponent<TransistionRotate>();
            var logo = Child(transition, "Logo", typeof(RectTransform)).AddComponent<TransistionScale>();
            logo.StartScale = new Vector3(0.5f, 0.5f, 1);
            logo.EndScale = Vector3.one;
            var loading = Child(transition, "Loading", typeof(RectTransform), typeof(Animation));
            loading.AddComponent<TextMeshProUGUI>().text = "Loading...";
            var slideIn = new AnimationClip { legacy = true };
            slideIn.SetCurve("", typeof(Transform), "localPosition.y", AnimationCurve.Linear(0, -50, 1, 0));
            loading.GetComponent<Animation>().clip = slideIn;
            loading.AddComponent<TransistionAnimation>();

            var hud = Child(canvas, "HUD", typeof(RectTransform)).AddComponent<HUD>();
            hud.InfoText = Child(hud.gameObject, "Info", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
            hud.WinMessage = Child(hud.gameObject, "WinMessage", typeof(RectTransform));
            hud.WinMessage.SetActive(false);

            // Prefabs that Resources.Load finds (Unity's Resources folder); the inactive root keeps them from running.
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var bulletManager = Child(prefabs, "BulletManager").AddComponent<BulletPoolmanager>();
            bulletManager.root = Child(bulletManager.gameObject, "Bullets");
            bulletManager.expirationroot = Child(bulletManager.gameObject, "Expirations");
            EngineLoop.RegisterResource("BulletManager", bulletManager.gameObject);

            var flow = new GameObject("HostFlow").AddComponent<HostFlow>();
            flow.Root = root;
            flow.Splash = splash;
            flow.MainMenu = mainMenu;
            flow.Play = play;
        }

        // The first level: it remembers in the world state that it has been visited, and welcomes the player back.
        static void BuildFirstLevel()
        {
            RenderSettings.fog = true;
            RenderSettings.fogColor = new Color(0.1f, 0.1f, 0.2f);

            var welcomeBack = new GameObject("WelcomeBack");
            welcomeBack.AddComponent<TextMeshProUGUI>().text = "Welcome back";

            var worldState = new GameObject("WorldState");
            var writer = worldState.AddComponent<WorldManager_KeyWriter>();
            writer.TargetWorld = Selector(FirstLevel);
            var visited = worldState.AddComponent<WorldManager_Eventcaller>();
            visited.RequiredKey = "Visited";
            visited.OnNotExisting.AddListener(() => writer._WriteKey("Visited"));
            var activator = worldState.AddComponent<WorldManager_Activator>();
            activator.RequiredKey = "Visited";
            activator.TargetObjects = new[] { welcomeBack };

            var player = BuildPlayerShip(BuildCore());
            player.AddComponent<HostPlayerInput>();

            var target = new GameObject("Target");
            target.transform.position = new Vector3(12, 0, 0);
            target.AddComponent<SphereCollider>().radius = 1f;
            var targetData = target.AddComponent<GameobjectData>();
            targetData.Manaregeneration_Second = 0;
            targetData.OnDamaged += damage => Debug.Log($"[host] target hit for {damage.Damage}, health {targetData.Health}");
            targetData.OnKilled.AddListener(() => Debug.Log("[host] target destroyed"));
        }

        // A core item (an asset) whose model carries the weapon: a launcher, its bullet prefab and their pool (a BulletContainer asset).
        static Core BuildCore()
        {
            var templates = new GameObject("Templates");
            templates.SetActive(false);
            var bullet = Child(templates, "Bullet");
            var body = bullet.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            var collider = bullet.AddComponent<SphereCollider>();
            collider.radius = 0.25f;
            collider.isTrigger = true;
            var bulletScript = bullet.AddComponent<StandardBullet3D>();
            bulletScript.moveSpeed = 50f;
            bulletScript.Damage = 10f;
            bulletScript.Lifetime = 100f;
            bullet.GetComponent<GameobjectData>().Manaregeneration_Second = 0;
            var container = ScriptableObject.CreateInstance<BulletContainer>();
            container.name = "BulletContainer";
            container.OriginalBulletPrefab = bulletScript;
            bulletScript.Container = container;

            var model = Child(templates, "PulseCannon");
            var launcher = Child(model, "Launcher");
            launcher.transform.localPosition = new Vector3(1, 0, 0);
            var controller = launcher.AddComponent<BulletLauncherController>();
            controller.RapidFire = true;
            controller.Launcher = launcher.AddComponent<BulletLauncher>();
            controller.Launcher.Bullet = bulletScript;
            controller.Launcher.BulletContainer = container;

            var core = ScriptableObject.CreateInstance<Core>();
            core.name = core.itemName = "Pulse Core";
            core.itemType = ItemType.Cores;
            core.itemModel = model;
            return core;
        }

        // The player's ship: its item slots by group, its core in the main slot, and the player's input actions.
        static GameObject BuildPlayerShip(Core core)
        {
            var actions = ScriptableObject.CreateInstance<InputActionAsset>();
            var map = actions.AddActionMap("Player");
            map.AddAction("Movement", "<Keyboard>/wasd", "<Gamepad>/leftStick");
            map.AddAction("MouseMovement", "<Mouse>/position");
            foreach (var (action, key) in new[] { ("Attack", "space"), ("Defense", "leftShift"), ("Spell1", "q"), ("Spell2", "e"), ("Focus", "leftCtrl"),
                ("Stop Rotation", "r"), ("Menu", "escape"), ("Accelerate", "d"), ("Brake", "a") })
                map.AddAction(action, "<Keyboard>/" + key);

            var ship = new GameObject("Player");
            ship.layer = 8;
            var body = ship.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            ship.AddComponent<SphereCollider>().radius = 0.5f;
            ship.AddComponent<PlayerInput>().actions = actions;
            ship.AddComponent<GameobjectData>().Classifier = GameobjectData.ObjectClassifier.PlayerShip;
            ship.AddComponent<ShipController>().speed = 10f;
            ship.AddComponent<Player>().MovementType = Player.MovementMode.FreeMovement;

            var slots = new[] { "MainCore", "DefaultAttack", "DefenseCore", "DefaultDefense", "Spell_1", "Spell_2" }
                .ToDictionary(group => group, group => Child(ship, group).AddComponent<ItemSlot>());
            foreach (var slot in slots) slot.Value.Identifier = slot.Key;
            slots["MainCore"].InitialItem = core;
            return ship;
        }

        static void SetField(object target, string field, object value) =>
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>What the player does in the level: holds the Attack button once the ship's weapons are up.</summary>
    public class HostPlayerInput : MonoBehaviour
    {
        IEnumerator Start()
        {
            yield return new WaitForSeconds(1.5f);
            Debug.Log("[host] holding Attack");
            GetComponent<PlayerInput>().actions["Attack"].Press();
        }
    }

    /// <summary>What the player does at the start: watches the splash screen, then presses Play in the main menu.</summary>
    public class HostFlow : MonoBehaviour
    {
        public UIRoot Root;
        public UIScreen Splash;
        public UIScreen MainMenu;
        public Button Play;

        IEnumerator Start()
        {
            yield return new WaitUntil(() => !Splash.gameObject.activeSelf);
            Debug.Log("[host] splash screen done, showing the main menu");
            bool shown = false;
            MainMenu.OnShow += () => shown = true;
            Root.Screen = UIScreenType.MainMenu;
            yield return new WaitUntil(() => shown);
            yield return new WaitForSeconds(0.5f);
            Debug.Log("[host] pressing Play");
            Play.onClick.Invoke();
        }
    }
}
