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
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        public const string Master = "MasterScene";
        public const string FirstLevel = "Level_01";
        public const string MainMenu = "MainMenu";

        // The game's input actions asset, which the master scene's InputManagement and the player's PlayerInput share.
        static InputActionAsset actions;

        /// <summary>Adds the game's scenes to the build settings' list; the master scene comes first.</summary>
        public static void Register()
        {
            // Cleared on every registration so that only a later start through MainMenuScene with
            // no master manager running can turn it on; BuildMasterScene copies it into
            // HostFlow.StartInMenu.
            menuStart = false;
            EngineLoop.RegisterScene(Master, BuildMasterScene);
            // Each lambda passes its own level name, so one builder serves both levels; the name
            // becomes the level's world-state target and the prefix of its save ID.
            EngineLoop.RegisterScene(FirstLevel, () => BuildLevel(FirstLevel));
            EngineLoop.RegisterScene(SecondLevel, () => BuildLevel(SecondLevel));
            EngineLoop.RegisterScene(MainMenu, MainMenuScene);
            EngineLoop.RegisterScene(NFTProduction, BuildNFTProduction);
            EngineLoop.RegisterScene(TradingChart, BuildTradingChart);
            RegisterRosary(); // Rosary_Master, Rosary_MainMenu, Rosary_Prayer
        }

        /// <summary>
        /// Makes a new selector asset on each call whose object name and SceneName are both the
        /// scene name; BuildLevel hands it to the key writer so world keys are written under that
        /// level.
        /// </summary>
        public static MasterScene_Selector Selector(string sceneName)
        {
            var selector = ScriptableObject.CreateInstance<MasterScene_Selector>();
            selector.name = sceneName;
            selector.SceneName = sceneName;
            return selector;
        }

        // Whether the program started in the menu scene (--scene MainMenu): the master then changes to it after the splash, and
        // the player's part in the menu is the host's.
        static bool menuStart;

        // The menu scene loaded while no master runs (as by --scene) loads the master scene first, which then changes to it.
        static void MainMenuScene()
        {
            // With a master manager present the menu is built in place. Otherwise the flag is
            // raised before the master loads, so that BuildMasterScene can hand it to HostFlow,
            // which after the splash changes back to this scene; on that second entry the first
            // branch can build the menu.
            if (MasterScene_Manager._Instance) { BuildMainMenu(); return; }
            menuStart = true;
            SceneManager.LoadScene(Master);
        }

        /// <summary>
        /// Creates the object with the given components already attached and, when a parent is
        /// given, attaches it with worldPositionStays false, so its local position stays at zero
        /// under the parent. A null parent leaves it at the scene root.
        /// </summary>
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
            // Kept in a local because the Play button's first listener is this save system's
            // _CreateNewSave.
            var saves = managers.AddComponent<SaveSystem>();
            BuildHODLServices();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var cursors = new GameObject("CursorManager").AddComponent<CursorManager>();
            // Both cursors are blank 32 by 32 textures; no cursor art is set here.
            cursors._NormalCursor = new Texture2D(32, 32);
            cursors._HoverCursor = new Texture2D(32, 32);

            // The one mixer instance is shared by the audio manager and the settings' SystemAudio,
            // so volume sliders and playback act on the same groups.
            var mixer = new AudioMixer("Master", "Music", "Sound", "Ambient", "Voice", "ToggleMusic", "ToggleSound", "Technical");
            var audio = new GameObject("AudioManagement").AddComponent<AudioManagement>();
            audio.Mixer = mixer;
            // One child AudioSource per enum value, named after that value; adding a value to
            // AudioElementEntry adds a source here without further changes.
            foreach (AudioElementEntry element in System.Enum.GetValues(typeof(AudioElementEntry)))
                Child(audio.gameObject, element.ToString()).AddComponent<AudioSource>();
            // Built before the InputManagement below needs it and kept in the static field so the
            // player ship built later in a level gets the same asset.
            actions = BuildActions();

            var canvas = new GameObject("Canvas", typeof(RectTransform));
            var root = canvas.AddComponent<UIRoot>();
            root.Background = Child(canvas, "Background", typeof(RectTransform)).AddComponent<AlphaFade>();

            // The splash uses the Clear screen type and a duration of 1.5; HostFlow waits until
            // its object is deactivated.
            var splash = Child(canvas, "SplashScreen", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<SplashScreen>();
            splash.ScreenType = UIScreenType.Clear;
            splash.Duration = 1.5f;
            Child(splash.gameObject, "Logo", typeof(RectTransform)).AddComponent<TextMeshProUGUI>().text = "IXRATOR";

            var mainMenu = Child(canvas, "MainMenuScreen", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<MainMenuScreen>();
            mainMenu.ScreenType = UIScreenType.MainMenu;
            // The three listeners run in the order added: a new save is created first, then the
            // teleporter starts the scene change, then every screen is disabled.
            var play = Child(mainMenu.gameObject, "PlayButton", typeof(RectTransform)).AddComponent<Button>();
            BuildGameSettings();
            play.onClick.AddListener(saves._CreateNewSave);
            play.onClick.AddListener(mainMenu.gameObject.AddComponent<HODLTeleporter>().ChangeScene); // the first level of the list
            play.onClick.AddListener(root.DisableAllScreens);

            var pause = Child(canvas, "PauseMenu", typeof(RectTransform));
            var pauseFader = Child(pause, "PausePanel", typeof(RectTransform)).AddComponent<AlphaFade>();
            // PauseMenu's fader is a private field, so it is filled through reflection; renaming
            // that field makes SetField throw at build time.
            SetField(pause.AddComponent<PauseMenu>(), "fader", pauseFader);

            // Shows the splash as soon as the canvas is enabled, which is what starts the start-up
            // flow HostFlow watches.
            var showSplash = canvas.AddComponent<ShowScreen>();
            showSplash.ScreenToShow = splash;
            showSplash.ShowOnEnable = true;

            // The transition root is created outside the canvas; its image starts with alpha zero,
            // so it is invisible until faded in.
            var transition = new GameObject("Transition", typeof(RectTransform));
            transition.AddComponent<Image>().color = new Color(0, 0, 0, 0);
            transition.AddComponent<TransistionFade>();
            Child(transition, "Spinner", typeof(RectTransform)).AddComponent<TransistionRotate>();
            var logo = Child(transition, "Logo", typeof(RectTransform)).AddComponent<TransistionScale>();
            logo.StartScale = new Vector3(0.5f, 0.5f, 1);
            logo.EndScale = Vector3.one;
            var loading = Child(transition, "Loading", typeof(RectTransform), typeof(Animation));
            loading.AddComponent<TextMeshProUGUI>().text = "Loading...";
            // The clip is marked legacy because it plays on the legacy Animation component; its
            // curve moves the Loading object itself (empty path) from y = -50 to y = 0 over one
            // second.
            var slideIn = new AnimationClip { legacy = true };
            slideIn.SetCurve("", typeof(Transform), "localPosition.y", AnimationCurve.Linear(0, -50, 1, 0));
            loading.GetComponent<Animation>().clip = slideIn;
            loading.AddComponent<TransistionAnimation>();

            // The Back button is stored as the screen's MainMenu property, the control that leaves
            // the settings screen.
            var settings = Child(canvas, "SettingsScreen", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<CloseAbleScreen>();
            settings.ScreenType = UIScreenType.Settings;
            settings.MainMenu = Child(settings.gameObject, "Back", typeof(RectTransform)).AddComponent<Button>();
            BuildSystemMenu(settings.gameObject, mixer);
            var openSettings = Child(mainMenu.gameObject, "SettingsButton", typeof(RectTransform)).AddComponent<Button>();
            // Both lambdas are read at click time, so SystemMenu.Instance only has to point at the
            // menu built just above by the time the button is pressed.
            openSettings.onClick.AddListener(() => root.Screen = UIScreenType.Settings);
            openSettings.onClick.AddListener(() => SystemMenu.Instance.gameObject.SetActive(true));

            // Gets its own PlayerInput on the shared actions asset, plus two faders that start
            // disabled for controller connect and disconnect notices.
            var input = new GameObject("InputManagement").AddComponent<InputManagement>();
            input.playerInput = input.gameObject.AddComponent<PlayerInput>();
            input.playerInput.actions = actions;
            input.alphaFadeConnected = Fader(canvas, "ControllerConnected");
            input.alphaFadeDisconnected = Fader(canvas, "ControllerDisconnected");

            var panels = Child(canvas, "MasterUI", typeof(RectTransform)).AddComponent<MasterUIManager>();
            var leaveScreen = Child(panels.gameObject, "LeaveScreen", typeof(RectTransform)).AddComponent<MasterUIElement>();
            leaveScreen.Key = "LeaveScreen";
            // The leave screen is looked up under the key "LeaveScreen" and its fader starts
            // disabled, so it stays hidden until asked for.
            leaveScreen.fader = leaveScreen.gameObject.AddComponent<AlphaFade>();
            leaveScreen.fader.StartDisabled = true;

            var hud = Child(canvas, "HUD", typeof(RectTransform)).AddComponent<HUD>();
            // InfoText is what the interaction zone's text appears in; HostPlayerInput reads it
            // through HUD.GetSingleton.
            hud.InfoText = Child(hud.gameObject, "Info", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
            hud.WinMessage = Child(hud.gameObject, "WinMessage", typeof(RectTransform));
            // The win message exists from the start but stays hidden until something activates it.
            hud.WinMessage.SetActive(false);
            // A run's score, the Energy it earns and its time (the level's clock).
            Label<HODLScore>(hud.gameObject, "Score");
            Label<HODLEnergyReward>(hud.gameObject, "Energy");
            Label<HODLTime>(hud.gameObject, "Time");
            BuildBossHUD(hud);

            // Prefabs that Resources.Load finds (Unity's Resources folder); the inactive root keeps them from running.
            var prefabs = new GameObject("Prefabs");
            // Deactivated before any component is added, so the pooled objects under it don't get
            // Awake or OnEnable until instantiated elsewhere.
            prefabs.SetActive(false);
            var bulletManager = Child(prefabs, "BulletManager").AddComponent<BulletPoolmanager>();
            bulletManager.root = Child(bulletManager.gameObject, "Bullets");
            bulletManager.expirationroot = Child(bulletManager.gameObject, "Expirations");
            // Registered under the name that Resources.Load is asked for; the same holds for the
            // gemstone templates and the database accessor below.
            EngineLoop.RegisterResource("BulletManager", bulletManager.gameObject);
            var gemstones = Gemstones.BuildTemplates();
            EngineLoop.RegisterResource("HODLGemstoneTemplates", gemstones);
            // The item database: its items by item type (here the gemstones).
            var accessor = ScriptableObject.CreateInstance<DatabaseAccessor>();
            accessor.database = ScriptableObject.CreateInstance<Database>();
            // All three cuts are merged and grouped by item type, so each type appears once; e.g.
            // round and princess gems of the same type end up in one list stored under that type's
            // name. Assigning by index replaces any list already under that key.
            foreach (var type in gemstones.Gemstones_Round.Concat(gemstones.Gemstones_Princess).Concat(gemstones.Gemstones_Trillon).GroupBy(gem => gem.itemType))
                accessor.database.ItemDatabase[type.Key.ToString()] = type.ToList<BasicItem>();
            EngineLoop.RegisterResource("DatabaseAccessor", accessor);

            // HostFlow receives the screens and the Play button it drives. StartInMenu is the
            // flag's value at build time, so it must be raised before the master scene is loaded.
            var flow = new GameObject("HostFlow").AddComponent<HostFlow>();
            flow.Root = root;
            flow.Splash = splash;
            flow.MainMenu = mainMenu;
            flow.Play = play;
            flow.StartInMenu = menuStart;
        }

        /// <summary>
        /// A child fader that starts disabled; used for the controller notices.
        /// </summary>
        static AlphaFade Fader(GameObject parent, string name)
        {
            var fader = Child(parent, name, typeof(RectTransform)).AddComponent<AlphaFade>();
            fader.StartDisabled = true;
            return fader;
        }

        /// <summary>
        /// One "Player" map. The keyboard and gamepad names in the loop are turned into paths, e.g.
        /// ("Attack", "space", "buttonSouth") gives "&lt;Keyboard&gt;/space" and
        /// "&lt;Gamepad&gt;/buttonSouth". The action names must match the ones HostPlayerInput
        /// presses and the remapping identifiers.
        /// </summary>
        static InputActionAsset BuildActions()
        {
            var asset = ScriptableObject.CreateInstance<InputActionAsset>();
            var map = asset.AddActionMap("Player");
            map.AddAction("Movement", "<Keyboard>/wasd", "<Gamepad>/leftStick");
            map.AddAction("MouseMovement", "<Mouse>/position");
            foreach (var (action, key, button) in new[] { ("Attack", "space", "buttonSouth"), ("Defense", "leftShift", "buttonEast"),
                ("Spell1", "q", "leftShoulder"), ("Spell2", "e", "rightShoulder"), ("Focus", "leftCtrl", "leftTrigger"),
                ("Stop Rotation", "r", "rightTrigger"), ("Menu", "escape", "start"), ("Accelerate", "d", "dpad/right"), ("Brake", "a", "dpad/left"),
                ("Aktion", "f", "buttonNorth") })
                map.AddAction(action, "<Keyboard>/" + key, "<Gamepad>/" + button);
            return asset;
        }

        // The settings of the main menu: audio, graphics and controls tabs.
        static void BuildSystemMenu(GameObject parent, AudioMixer mixer)
        {
            // Three tabs are built under the menu. Only the audio tab is stored in a menu field;
            // all three are listed in Menues at the end.
            var menu = Child(parent, "SystemMenu", typeof(RectTransform)).AddComponent<SystemMenu>();

            var audioTab = Child(menu.gameObject, "Audio", typeof(RectTransform));
            var audio = menu.audiosettings = audioTab.AddComponent<SystemAudio>();
            audio.Mixer = mixer;
            audio.TestSound = audioTab.AddComponent<AudioSource>();
            // A half-second clip lets the settings play a test sound at the current volume.
            audio.TestSound.clip = new AudioClip("TestSound", 0.5f);
            audio.AudioVolumeOption = Child(audioTab, "Volume", typeof(RectTransform)).AddComponent<Slider>();
            audio.AudioMusicOption = Child(audioTab, "Music", typeof(RectTransform)).AddComponent<Slider>();
            audio.AudioSoundOption = Child(audioTab, "Sound", typeof(RectTransform)).AddComponent<Slider>();
            audio.AudioAmbientOption = Child(audioTab, "Ambient", typeof(RectTransform)).AddComponent<Slider>();
            audio.AudioVoiceOption = Child(audioTab, "Voice", typeof(RectTransform)).AddComponent<Slider>();
            audio.ResetAudioButton = Child(audioTab, "Reset", typeof(RectTransform)).AddComponent<Button>();
            audio.MuteMusicToggle = Child(audioTab, "MuteMusic", typeof(RectTransform)).AddComponent<Toggle>();
            // The two mute toggles call the audio component's handlers directly with the toggle's
            // new value.
            audio.MuteMusicToggle.onValueChanged.AddListener(audio.ToggleMusic);
            audio.MuteSoundToggle = Child(audioTab, "MuteSound", typeof(RectTransform)).AddComponent<Toggle>();
            audio.MuteSoundToggle.onValueChanged.AddListener(audio.ToggleSoundPermanent);

            var graphicsTab = Child(menu.gameObject, "Graphics", typeof(RectTransform));
            var graphics = graphicsTab.AddComponent<SystemGraphics>();
            graphics.AntiAliasingOption = Child(graphicsTab, "AntiAliasing", typeof(RectTransform)).AddComponent<TMP_Dropdown>();
            graphics.ResolutionOption = Child(graphicsTab, "Resolution", typeof(RectTransform)).AddComponent<TMP_Dropdown>();
            graphics.FullscreenOption = Child(graphicsTab, "Fullscreen", typeof(RectTransform)).AddComponent<Toggle>();
            graphics.LimitFPSToggle = Child(graphicsTab, "LimitFPS", typeof(RectTransform)).AddComponent<Toggle>();

            var controlsTab = Child(menu.gameObject, "Controls", typeof(RectTransform));
            var controls = controlsTab.AddComponent<SystemControlls>();
            controls.ResetRemappings = Child(controlsTab, "ResetAll", typeof(RectTransform)).AddComponent<Button>();
            // Only these five actions get a remapping row, so Movement, Focus and the others can't
            // be rebound from this screen.
            foreach (var action in new[] { "Attack", "Defense", "Spell1", "Spell2", "Menu" })
            {
                var element = Child(controlsTab, action, typeof(RectTransform)).AddComponent<InputRemappingElement>();
                element.RemapIdentifier = action;
                // Each row is its own button container and holds one Binding template, which has a
                // button and two private text fields filled through reflection.
                element.RemapButtonContainer = element.transform;
                element.RemoveBindingButton = Child(element.gameObject, "Reset", typeof(RectTransform)).AddComponent<Button>();
                element.RemapTemplate = Child(element.gameObject, "Binding", typeof(RectTransform)).AddComponent<InputRemappingBinding>();
                element.RemapTemplate.RemapButton = element.RemapTemplate.gameObject.AddComponent<Button>();
                SetField(element.RemapTemplate, "RemapButtonText", Child(element.RemapTemplate.gameObject, "Device", typeof(RectTransform)).AddComponent<TextMeshProUGUI>());
                SetField(element.RemapTemplate, "RemapButtonControl", Child(element.RemapTemplate.gameObject, "Control", typeof(RectTransform)).AddComponent<TextMeshProUGUI>());
                controls.remappingElements.Add(element);
            }
            // The tab order here is audio, graphics, controls.
            menu.Menues = new[] { audioTab, graphicsTab, controlsTab };
        }

        // A level of the list (both are built alike; each generates from its name as seed): it remembers in the world state that
        // it has been visited, and welcomes the player back.
        static void BuildLevel(string level)
        {
            // Fog is a global render setting, so it stays in effect for whatever renders after
            // this level is built.
            RenderSettings.fog = true;
            RenderSettings.fogColor = new Color(0.1f, 0.1f, 0.2f);

            // Shown only by the activator below, which requires the "Visited" key in this level's
            // world state.
            var welcomeBack = new GameObject("WelcomeBack");
            welcomeBack.AddComponent<TextMeshProUGUI>().text = "Welcome back";

            var worldState = new GameObject("WorldState");
            var writer = worldState.AddComponent<WorldManager_KeyWriter>();
            writer.TargetWorld = Selector(level);
            // On the first visit the key is missing and the caller writes it through the writer.
            // On later visits it already exists, so nothing is written again and the welcome
            // text's required key is present.
            var visited = worldState.AddComponent<WorldManager_Eventcaller>();
            visited.RequiredKey = "Visited";
            visited.OnNotExisting.AddListener(() => writer._WriteKey("Visited"));
            var activator = worldState.AddComponent<WorldManager_Activator>();
            activator.RequiredKey = "Visited";
            activator.TargetObjects = new[] { welcomeBack };

            var generator = BuildLevelGenerator(level);
            // The level's clock, which the HUD's Time label shows.
            new GameObject("RunClock").AddComponent<HODLGameTimer>();
            var camera = new GameObject("MainCamera").AddComponent<Camera>();
            (camera.tag, camera.gameObject.AddComponent<FollowPlayer>().Offset) = ("MainCamera", new Vector3(0, 0, -20));
            BuildBossRun();
            var screen = BuildLevelFlow(BuildMenus()); // its UI ship before the player's ship, whose hull, always shown, then loads first
            var player = BuildPlayerShip(BuildCore());
            player.AddComponent<HostPlayerInput>();
            // Links the equipment screen to the generator, for the screen that shows while the
            // level generates.
            var controller = new GameObject("IXRATORGameSystemController").AddComponent<IXRATORGameSystemController>();
            (controller.EquipmentScreen, controller.LevelGenerator) = (screen, generator);
            // The save ID is the level name plus "/World", e.g. "Level_01/World", so each level's
            // world state is saved apart.
            worldState.AddComponent<SaveWorld>().ID.uniqueId = level + "/World";

            var target = new GameObject("Target");
            // The target sits 12 units along x with a unit-radius sphere collider. HostPlayerInput
            // waits until GameObject.Find("Target") returns nothing, which happens once it is
            // destroyed or deactivated.
            target.transform.position = new Vector3(12, 0, 0);
            target.AddComponent<SphereCollider>().radius = 1f;
            var targetData = target.AddComponent<GameobjectData>();
            // Mana regeneration is zero; damage and the kill are only logged.
            targetData.Manaregeneration_Second = 0;
            targetData.OnDamaged += damage => Debug.Log($"[host] target hit for {damage.Damage}, health {targetData.Health}");
            targetData.OnKilled.AddListener(() => Debug.Log("[host] target destroyed"));

            // Behind the ship: a damage zone and an interaction zone, which the ship flies through on its way out.
            var hazard = new GameObject("DamageZone", typeof(BoxCollider)).AddComponent<DamageZone>();
            (hazard.transform.position, hazard.Damage, hazard.Type) = (new Vector3(-8, 0, 0), 20f, ElementType.Fire);
            (hazard.DisableAfterTrigger, hazard.SingleHit) = (false, true); // it hurts in its stay messages, once a visitor
            // The damage zone is 8 units behind the origin and the hatch 16. Both are triggers,
            // and HostPlayerInput finds them by these names and teleports the ship to their
            // positions, so the names must stay.
            hazard.GetComponent<BoxCollider>().isTrigger = true;
            var hatch = new GameObject("InteractionZone", typeof(BoxCollider)).AddComponent<InteractionZone>();
            (hatch.transform.position, hatch.InteractionText, hatch.DisableAfterTrigger) = (new Vector3(-16, 0, 0), "Open the hatch", false);
            hatch.GetComponent<BoxCollider>().isTrigger = true;
            // The hatch stays active after use (DisableAfterTrigger false); opening it only logs.
            hatch.OnStartInteraction.AddListener(() => Debug.Log("[host] the hatch opens"));
        }

        // The in-game menus: the inventory (with its tooltip), the leave menu and the settings.
        static GameObject BuildMenus()
        {
            // Inventory root and Menus share the canvas object; the drag slot is the transform
            // dragged items are placed under.
            var canvas = new GameObject("GameMenus", typeof(RectTransform));
            var root = canvas.AddComponent<InventoryRoot>();
            var menus = canvas.AddComponent<Menus>();
            root.ItemDragSlot = Child(canvas, "DragSlot", typeof(RectTransform)).transform;
            var inventory = Child(canvas, "Inventory", typeof(RectTransform)).AddComponent<Inventory>();
            inventory.SlotCollection = Child(inventory.gameObject, "Slots", typeof(RectTransform)).transform;
            // Eight empty slots are created under the slot collection.
            for (int i = 0; i < 8; i++) Child(inventory.SlotCollection.gameObject, "Slot" + i, typeof(RectTransform)).AddComponent<InventorySlot>();
            inventory.Tooltip = Child(inventory.gameObject, "ToolTip", typeof(RectTransform)).AddComponent<ToolTip>();
            // Each tooltip entry is found by its key and writes into its own text component.
            foreach (var key in new[] { "ItemName", "ItemDescription", "ItemEffect_0" })
            {
                var entry = Child(inventory.Tooltip.gameObject, key, typeof(RectTransform)).AddComponent<ToolTipEntry>();
                entry.Key = key;
                entry.TextElement = entry.gameObject.AddComponent<TextMeshProUGUI>();
            }
            menus.leaveMenue = Child(canvas, "LeaveMenu", typeof(RectTransform));
            // Leaving the game runs through the Menus component's handler.
            Child(menus.leaveMenue, "LeaveButton", typeof(RectTransform)).AddComponent<Button>().onClick.AddListener(menus.LeaveGane);
            // The text component is created with the object, so ActiveModifierDisplay finds it,
            // and HostPlayerInput reads it by the name "ActiveModifiers".
            Child(menus.leaveMenue, "ActiveModifiers", typeof(RectTransform), typeof(TextMeshProUGUI)).AddComponent<ActiveModifierDisplay>();
            menus.SystemMenue = Child(canvas, "SystemMenu", typeof(RectTransform));
            menus.Helptext = Child(canvas, "Helptext", typeof(RectTransform)).AddComponent<Text>();
            // The RectTransform fetched here is the one created from the type list.
            menus.Hover = Child(canvas, "Hover", typeof(RectTransform)).GetComponent<RectTransform>();
            return canvas;
        }

        // A core item (an asset) whose model carries the weapon: a launcher, its bullet prefab and their pool (a BulletContainer asset).
        static Core BuildCore()
        {
            // The inactive Templates root keeps the cannon and bullet from running. The shield
            // core is later parented under the same root, found through the core model's parent.
            var templates = new GameObject("Templates");
            templates.SetActive(false);
            var model = Child(templates, "PulseCannon");
            BuildCannon(model, templates, "Bullet");

            var core = ScriptableObject.CreateInstance<Core>();
            // The asset name and the item name are both "Pulse Core".
            core.name = core.itemName = "Pulse Core";
            core.itemType = ItemType.Cores;
            core.itemModel = model;
            return core;
        }

        // A rapid-fire cannon one unit ahead of its parent, with its bullet prefab (under templates) and their pool.
        internal static BulletLauncherController BuildCannon(GameObject parent, GameObject templates, string bulletName)
        {
            // The bullet is a kinematic, gravity-free trigger sphere of radius 0.25, so it moves
            // by script and reports overlaps without physical pushes.
            var bullet = Child(templates, bulletName);
            var body = bullet.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            var collider = bullet.AddComponent<SphereCollider>();
            collider.radius = 0.25f;
            collider.isTrigger = true;
            var bulletScript = bullet.AddComponent<StandardBullet3D>();
            // Each bullet moves at speed 50 and deals 10 damage; its lifetime is 100.
            bulletScript.moveSpeed = 50f;
            bulletScript.Damage = 10f;
            bulletScript.Lifetime = 100f;
            // Relies on adding StandardBullet3D having also added a GameobjectData; otherwise
            // GetComponent returns null and this line throws. Setting regeneration to zero keeps
            // the bullet's mana fixed.
            bullet.GetComponent<GameobjectData>().Manaregeneration_Second = 0;
            // Where a bullet hits the voxel terrain it carves a hole.
            var carver = bullet.AddComponent<BulletTerrainKiller>();
            carver.Bullet = bulletScript;
            (carver.Power, carver.Radius) = (1f, 2f);
            var container = ScriptableObject.CreateInstance<BulletContainer>();
            container.name = "BulletContainer";
            container.OriginalBulletPrefab = bulletScript;
            // The container and the bullet prefab refer to each other, and the launcher gets both,
            // so shots come from the container's pool of that prefab.
            bulletScript.Container = container;

            var launcher = Child(parent, "Launcher");
            // One unit along the local x axis, which is the direction AimAt turns toward the
            // target.
            launcher.transform.localPosition = new Vector3(1, 0, 0);
            var controller = launcher.AddComponent<BulletLauncherController>();
            // With rapid fire the cannon keeps firing while Attack is held, as HostPlayerInput
            // does.
            controller.RapidFire = true;
            controller.Launcher = launcher.AddComponent<BulletLauncher>();
            controller.Launcher.Bullet = bulletScript;
            controller.Launcher.BulletContainer = container;
            return controller;
        }

        // The player's ship: its item slots by group, its core in the main slot, and the player's input actions.
        static GameObject BuildPlayerShip(Core core)
        {
            var ship = new GameObject("Player");
            // The layer number is set without comment here.
            ship.layer = 8;
            // Kinematic with no gravity: the ship is moved by its ShipController and by direct
            // position changes, not by forces.
            var body = ship.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            ship.AddComponent<SphereCollider>().radius = 0.5f;
            ship.AddComponent<CircleCollider2D>(); // what the level's 2D parts (the save shrine) meet
            // Uses the master's shared asset, or builds a separate one when a level is built
            // without the master scene.
            ship.AddComponent<PlayerInput>().actions = actions ?? BuildActions();
            ship.AddComponent<GameobjectData>().Classifier = GameobjectData.ObjectClassifier.PlayerShip;
            ship.AddComponent<ShipController>().speed = 10f;
            ship.AddComponent<Player>().MovementType = Player.MovementMode.FreeMovement;
            AddHull(ship);

            // One slot per group name. ToDictionary throws on a repeated name, so each group must
            // be listed once.
            var slots = new[] { "MainCore", "DefaultAttack", "DefenseCore", "DefaultDefense", "Spell_1", "Spell_2", "Gemstone" }
                .ToDictionary(group => group, group => Child(ship, group).AddComponent<ItemSlot>());
            // HostPlayerInput finds the gemstone slot by this Identifier.
            foreach (var slot in slots) slot.Value.Identifier = slot.Key;
            slots["MainCore"].InitialItem = core;
            // The shield model goes under the same inactive Templates root as the core's cannon.
            slots["DefenseCore"].InitialItem = BuildShieldCore(core.itemModel.transform.parent);
            // The starter gemstone: a random gem of the templates drops into its slot.
            var templates = HODLGemstoneTemplates.Instance;
            slots["Gemstone"].gameObject.AddComponent<HODLGemstoneItemDrop>().Gemstones =
                templates.Gemstones_Round.Concat(templates.Gemstones_Princess).Concat(templates.Gemstones_Trillon).ToList();
            return ship;
        }

        // The player's ship's hull, procedural content that its shield copies; a box in place of the ship's art.
        internal static void AddHull(GameObject ship)
        {
            // The ProceduralContent key is "PlayerShip", the content the shield copies.
            ship.AddComponent<ProceduralContent>().Key = "PlayerShip";
            var hull = Child(ship, "Hull", typeof(MeshFilter)).AddComponent<MeshRenderer>();
            // GenerateCube fills the null mesh through ref; the box is 2 by 1 by 1, centred on the
            // origin.
            Mesh box = null;
            MeshGenerators.GenerateCube(ref box, 2, 1, 1, Vector3.zero);
            (hull.GetComponent<MeshFilter>().sharedMesh, hull.sharedMaterial) = (box, new Material { name = "ShipHull" });
        }

        // A defense core whose model is a shield: raised while Defense is held, it pays damage from the ship's mana.
        static Core BuildShieldCore(Transform templates)
        {
            // Parented with worldPositionStays false under the inactive templates, so the shield
            // model stays inactive like the cannon.
            var model = new GameObject("ShieldGenerator");
            model.transform.SetParent(templates, false);
            AddShield(model);
            var item = ScriptableObject.CreateInstance<Core>();
            item.name = item.itemName = "Shield Core";
            (item.itemType, item.itemModel) = (ItemType.Defense, model);
            return item;
        }

        // A shield on a defense item's model, raised while Defense is held.
        internal static void AddShield(GameObject model)
        {
            // The shield gets a fresh material named "Shield"; the ability component sits on the
            // same model.
            model.AddComponent<BasicShield>().ShieldMaterial = new Material { name = "Shield" };
            model.AddComponent<BasicAbility_ShieldLike>();
        }

        /// <summary>
        /// Finds only non-public instance fields declared on the target's own type. A missing or
        /// misspelled name makes GetField return null and SetValue throw.
        /// </summary>
        static void SetField(object target, string field, object value) =>
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>What the player does in the level: holds Attack once the ship's weapons are up; when the target is down it flies
    /// out through the zones behind it, its shield raised, rides to the boss and shoots it down, and leaves.</summary>
    public partial class HostPlayerInput : MonoBehaviour
    {
        /// <summary>
        /// Set by the master's transition-finished event; the second level's run waits for it
        /// before fighting.
        /// </summary>
        bool arrived;

        IEnumerator Start()
        {
            // Subscribed before the first yield, so a transition that finishes during the first
            // frame is not missed.
            MasterScene_Manager._onFinishTransistioning += () => arrived = true;
            yield return null;
            bool firstLevel = gameObject.scene.name == Scenes.FirstLevel;
            // First throws if no slot has the "Gemstone" identifier, and the cast throws if that
            // slot's item is not a HODLGemstone.
            var gem = (HODLGemstone)GetComponentsInChildren<ItemSlot>().First(slot => slot.Identifier == "Gemstone").Item;
            // In the first level only, the starter gem's clarity, cut, carat and an inclusion
            // count from its model are logged.
            if (firstLevel) Debug.Log($"[host] starter gemstone: {gem.itemName} ({gem.Clarity}, {gem.Cut}, {gem.Carat}), model with "
                + $"{GetComponentInChildren<HODLGemstoneObject>().GemManipulator.AdditionalInclusion[3].NumInclusions} inclusions");
            // The equipment screen shows while the level generates; once it lets the player start, the host presses Start.
            var screen = FindObjectOfType<IXRATOREquipmentScreen>();
            // The start button is activated once the generated level allows starting; until then
            // the coroutine waits.
            yield return new WaitUntil(() => screen.StartButton.gameObject.activeSelf);
            if (HODLController.UserLoggedIn) // the wallet's gems are on the screen: the host sockets the rarest of each kind
            {
                screen.AutoSocket();
                // Gives "none" for an empty slot or a non-gem item; otherwise e.g. "#12 Ruby
                // (VS1)" from the gem's ID, name and clarity.
                string Gem(InventorySlot slot) => slot.ITEM is HODLGemstone gem ? $"#{gem.NFTID} {gem.itemName} ({gem.Clarity})" : "none";
                Debug.Log($"[host] the equipment screen lists the wallet's gems; AutoSocket: attack {Gem(screen.AttackSlot)}, defense {Gem(screen.DefenseSlot)}, "
                    + $"spells {Gem(screen.SpellSlot_1)} and {Gem(screen.SpellSlot_2)}");
            }
            Debug.Log($"[host] the equipment screen of {screen.LevelNameText.text}: {screen.GetGemstoneCount()} gemstones, {screen.TimerText.text}; pressing Start");
            // Presses Start by invoking the button's click listeners directly.
            screen.StartButton.GetComponent<Button>().onClick.Invoke();
            // Control starts only once the Player reports Interactible.
            yield return new WaitUntil(() => GetComponent<Player>().Interactible);
            Debug.Log("[host] the level has started: the ship takes the player's input");
            // The run waits until the chosen level's coroutine has finished.
            yield return firstLevel ? FlyThroughFirstLevel() : FlyThroughSecondLevel();
        }

        // The first level's demo: the target, the zones, the swarm and its loot, then the teleporter to the next level.
        IEnumerator FlyThroughFirstLevel()
        {
            yield return new WaitForSeconds(1.5f);
            Debug.Log("[host] holding Attack");
            GetComponent<PlayerInput>().actions["Attack"].Press();
            // GameObject.Find sees only active objects, so this also ends if the target is only
            // deactivated.
            yield return new WaitUntil(() => !GameObject.Find("Target"));
            var terrain = FindObjectOfType<Sollevik.VoxelGen.VoxelGenerator>();
            // Counted once the target is down; the count after one more second of fire shows the
            // carving.
            int filled = Scenes.FilledVoxels(terrain);
            yield return new WaitForSeconds(1f); // firing on at the terrain behind the target
            GetComponent<PlayerInput>().actions["Attack"].Release();
            Debug.Log($"[host] the bullets carved the terrain behind the target: {filled} filled voxels before, {Scenes.FilledVoxels(terrain)} after");

            // On the way out: the shield up through the damage zone, then the hatch of the interaction zone.
            var actions = GetComponent<PlayerInput>().actions;
            var data = GetComponent<GameobjectData>();
            // Defense is held for 0.2 seconds before the jump, so the shield is up when the ship
            // enters the zone.
            actions["Defense"].Press();
            yield return new WaitForSeconds(0.2f);
            Debug.Log($"[host] holding Defense: shield raised, mana {data.Mana:0}");
            // The ship is placed at the zone's centre instead of flying; the 0.2-second waits give
            // the triggers and damage time to run.
            transform.position = GameObject.Find("DamageZone").transform.position;
            yield return new WaitForSeconds(0.2f);
            Debug.Log($"[host] through the damage zone: health {data.Health:0}, the shield paid with mana ({data.Mana:0} left)");
            actions["Defense"].Release();
            transform.position = GameObject.Find("InteractionZone").transform.position;
            yield return new WaitForSeconds(0.2f);
            Debug.Log($"[host] the interaction zone shows: \"{HUD.GetSingleton.InfoText.text}\"; pressing Aktion");
            // Aktion is held for a single frame, a press and release.
            actions["Aktion"].Press();
            yield return null;
            actions["Aktion"].Release();

            yield return FightSwarm();

            // The destroyed drones' loot: the ship flies into each drop and picks it up.
            var loot = DynamicGameObjectsRoot.ROOT.Cast<Transform>().ToList();
            Debug.Log($"[host] the drones dropped: {string.Join(", ", loot.Select(drop => drop.name))}");
            // A static event: this handler stays subscribed and logs every later collection too.
            ItemCollectible.OnCollectEvent += (item, player) => Debug.Log($"[host] the ship collected the item {item.itemName}");
            foreach (var drop in loot)
            {
                transform.position = drop.position;
                yield return new WaitForSeconds(0.2f);
                if (drop.GetComponent<PowerUp>()) Debug.Log($"[host] the ship picked up the power-up {drop.name}: health {data.Health:0}");
            }
            yield return PressEscape();
            // Blank lines are removed and other line breaks become "; ", e.g. "A\n\nB\nC" becomes
            // "AB; C".
            Debug.Log($"[host] the leave menu shows: {GameObject.Find("ActiveModifiers").GetComponent<TextMeshProUGUI>().text.Replace("\n\n", "").Replace("\n", "; ")}");
            yield return PressEscape();
            yield return RunToTheBoss();
            Debug.Log("[host] flying into the teleporter at the level's end");
            // Teleports into the level-end teleporter, found by name.
            transform.position = GameObject.Find("Teleporter").transform.position;
        }

        // Into a swarm zone: its drones come at the ship and fire; the ship aims at each in turn and fires back.
        IEnumerator FightSwarm()
        {
            var (zone, data, actions) = (FindObjectOfType<SwarmSpawner>(), GetComponent<GameobjectData>(), GetComponent<PlayerInput>().actions);
            Debug.Log("[host] flying into a swarm zone");
            transform.position = zone.transform.position;
            // Logs only hits whose origin still exists and carries an EnemyAI, so terrain, zone or
            // self damage stays silent.
            data.OnDamaged += hit => { if (hit.Origin && hit.Origin.GetComponent<EnemyAI>()) Debug.Log($"[host] an enemy shot hit the ship: health {data.Health:0}"); };
            // Waiting for spawning to start and then stop makes sure all drones are children of
            // the zone before they are collected.
            yield return new WaitUntil(() => zone.IsSpawning);
            yield return new WaitUntil(() => !zone.IsSpawning);
            // The drone list is fixed here, so drones spawned later are not aimed at.
            var drones = zone.GetComponentsInChildren<EnemyAI>().Select(ai => ai.GetComponent<GameobjectData>()).ToList();
            foreach (var drone in drones) drone.OnKilled.AddListener(() => Debug.Log($"[host] the ship destroyed an enemy drone: score {HODLController.Score}"));
            actions["Attack"].Press();
            foreach (var drone in drones)
                yield return AimAt(drone.transform, 5f, () => !drone.gameObject.activeSelf);
            actions["Attack"].Release();
        }

        // The last level of the list: its swarm, then its teleporter, which ends the list in the menu.
        IEnumerator FlyThroughSecondLevel()
        {
            // Ensures the scene change into this level has finished before the ship moves.
            yield return new WaitUntil(() => arrived); // the change to this level is over
            yield return FightSwarm();
            Debug.Log("[host] flying into the teleporter at the level's end");
            transform.position = GameObject.Find("Teleporter").transform.position;
        }

        // Keeps the ship turned to the target (its cannon fires while Attack is held) until done or the time is up.
        IEnumerator AimAt(Transform target, float seconds, System.Func<bool> done)
        {
            // done is checked before every frame, so a target already gone costs no frame. Time
            // accumulates from Time.deltaTime until seconds is reached.
            for (float t = 0; t < seconds && !done(); t += Time.deltaTime)
            {
                Vector3 to = target.position - transform.position;
                // Turns about z only, pointing the local x axis at the target: an offset of (3, 3)
                // gives atan2(3, 3) = 45 degrees.
                transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(to.y, to.x) * Mathf.Rad2Deg);
                yield return null;
            }
        }

        IEnumerator PressEscape()
        {
            Debug.Log("[host] pressing Escape");
            // Escape is held for exactly one frame, then one more frame passes after the release
            // before the caller continues.
            Input.SetKey(KeyCode.Escape, true);
            yield return null;
            Input.SetKey(KeyCode.Escape, false);
            yield return null;
        }
    }

    /// <summary>What the player does at the start: watches the splash screen, then presses Play in the main menu.</summary>
    public class HostFlow : MonoBehaviour
    {
        /// <summary>
        /// References set by BuildMasterScene; StartInMenu decides whether the flow shows the main
        /// menu or changes to the menu scene.
        /// </summary>
        public UIRoot Root;
        public UIScreen Splash;
        public UIScreen MainMenu;
        public Button Play;
        public bool StartInMenu;

        IEnumerator Start()
        {
            // Waits for the splash screen's object to be deactivated.
            yield return new WaitUntil(() => !Splash.gameObject.activeSelf);
            if (StartInMenu)
            {
                Debug.Log("[host] splash screen done, changing to the menu scene");
                // The master changes to the menu scene, whose builder then finds the master's
                // manager and builds the menu in place.
                MasterScene_Manager._Instance._ChangeScene(Scenes.MainMenu);
                yield break;
            }
            Debug.Log("[host] splash screen done, showing the main menu");
            bool shown = false;
            // Subscribed before the screen is switched, so a show raised during the assignment is
            // still seen.
            MainMenu.OnShow += () => shown = true;
            Root.Screen = UIScreenType.MainMenu;
            yield return new WaitUntil(() => shown);
            yield return new WaitForSeconds(0.5f);
            Debug.Log("[host] pressing Play");
            // Invoking the click runs its three listeners in order: new save, scene change,
            // screens disabled.
            Play.onClick.Invoke();
        }
    }
}
