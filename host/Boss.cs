// The host's part of the levels' boss run (Unity would read it from the level's scene file): below the level a save shrine
// and a hint stand before the start of an auto-scroller, which carries the ship to a boss zone. The zone locks the scroller
// there, plays the boss music and starts the boss sequence: the spawner activates its boss (hidden since the level started)
// and shows its bar on the HUD; killing the boss releases the scroller.
using System.Collections;
using PritaRel.Basics;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Where the boss run starts: below the level, out of the drones' reach.</summary>
        public static readonly Vector3 BossRun = new Vector3(0, -40, 0);

        // The HUD's boss bar and its dialogue panel, hidden until shown.
        static void BuildBossHUD(HUD hud)
        {
            hud.Bossbar = Child(hud.gameObject, "Bossbar", typeof(RectTransform)).AddComponent<Slider>();
            hud.BossName = Child(hud.gameObject, "BossName", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
            var dialog = hud.DialogMessage = Child(hud.gameObject, "DialogMessage", typeof(RectTransform)).AddComponent<DialogMessage>();
            dialog.TitleText = Child(dialog.gameObject, "Title", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
            dialog.MessageText = Child(dialog.gameObject, "Message", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
            foreach (var part in new Component[] { hud.Bossbar, hud.BossName, dialog }) part.gameObject.SetActive(false);
        }

        /// <summary>An event sequence of one step on <paramref name="owner"/> that runs the given actions, as the inspector wires it.</summary>
        public static EventSequence Sequence(GameObject owner, params UnityAction[] actions)
        {
            var sequence = owner.AddComponent<EventSequence>();
            sequence.TimedEvents = new[] { new TimedEvent { Event = new UnityEvent() } };
            foreach (var action in actions) sequence.TimedEvents[0].Event.AddListener(action);
            return sequence;
        }

        static T Zone<T>(string name, float x) where T : TriggerZone
        {
            var zone = new GameObject(name, typeof(BoxCollider)).AddComponent<T>();
            (zone.transform.position, zone.PlayerOnly) = (BossRun + new Vector3(x, 0, 0), true);
            (zone.GetComponent<BoxCollider>().isTrigger, zone.GetComponent<BoxCollider>().size) = (true, new Vector3(2, 10, 10));
            return zone;
        }

        // Built before the ship: the scroller moves in each fixed step before the ship that rides it takes its own.
        static void BuildBossRun()
        {
            // The save shrine (the game's 2D part: its trigger meets the ship's circle) and a hint a little further.
            var shrine = new GameObject("SavePoint", typeof(Rigidbody2D), typeof(BoxCollider2D)).AddComponent<SavePoint>();
            (shrine.transform.position, shrine.GetComponent<Rigidbody2D>().isKinematic) = (BossRun + new Vector3(-10, 0, 0), true);
            (shrine.GetComponent<BoxCollider2D>().isTrigger, shrine.GetComponent<BoxCollider2D>().size) = (true, new Vector2(4, 4));
            Sequence(shrine.gameObject, () => Debug.Log("[host] the shrine's flame rises"));
            var hint = new GameObject("Hint").AddComponent<Hint>();
            (hint.transform.position, hint.Range, hint.Key) = (BossRun + new Vector3(-5, 0, 0), 2, "RiftHint");
            (hint.Title, hint.Message) = ("Pilot's log", "A guardian waits at the end of the rift.");

            // The auto-scroller: still until the ship flies into its start.
            var scroller = new GameObject("AutoScroller").AddComponent<AutoScroller>();
            (scroller.transform.position, scroller.TargetPositionY, scroller.Speed, scroller.CorrectionSpeed) = (BossRun, BossRun.y, 0.2f, 0.1f);
            scroller.enabled = false;
            Zone<TriggerZone>("ScrollStart", 0).triggerobject_enter.AddListener(() => scroller.enabled = true);

            var spawner = new GameObject("BossSpawner").AddComponent<BossSpawner>();
            (spawner.transform.position, spawner.BossName, spawner.NoInstantiation) = (BossRun + new Vector3(45, 0, 0), "Rift Guardian", true);
            var zone = Zone<BossZone>("BossZone", 30);
            zone.StartBossSequence = Sequence(zone.gameObject, spawner.ActivateBoss);
            spawner.OnBossKilled.AddListener(zone.ReleasePlayer);

            // The boss: an AI ship under its BossObject; its initialisator's sequence puts on its armour, a hit counter that halves each hit.
            var boss = spawner.BossTemplate = Child(spawner.gameObject, "Guardian").AddComponent<BossObject>();
            (boss.startDisabled, boss.activateAllAIs) = (true, true);
            var ship = boss.Boss = Child(boss.gameObject, "GuardianShip", typeof(SphereCollider), typeof(Rigidbody), typeof(BossInitialisator)).AddComponent<GameobjectData>();
            (ship.MaxHealth, ship.gameObject.layer, ship.Classifier) = (60, 9, GameobjectData.ObjectClassifier.Boss);
            ship.gameObject.AddComponent<HODLDestructionScore>().ScoreToAdd = 20000;
            var templates = new GameObject("BossTemplates");
            templates.SetActive(false);
            var cannon = BuildAIShip(ship, templates, "GuardianShot");
            (cannon.cooldown, cannon.Launcher.Bullet.Damage) = (1.5f, 5f);
            var armour = Child(ship.gameObject, "Armour", typeof(ParticleSystem)).AddComponent<BulletHitCounter>();
            (armour.BuffIdentifier, armour.DamageMultiplier, armour.OnHitEffect) = ("Armour", 0.5f, armour.GetComponent<ParticleSystem>());
            Sequence(ship.gameObject, () => armour.ApplyBuffToParent(true));
        }
    }

    public partial class HostPlayerInput
    {
        // The boss run: the ship rests at the shrine and reads the hint, then rides the scroller to the boss and shoots it down.
        IEnumerator RunToTheBoss()
        {
            var music = SimpleAudioManager.Manager.instance.GetComponentInChildren<AudioSource>();
            Debug.Log($"[host] the level music: {music.clip.name}, pitch {music.pitch:0.00}, volume {music.volume:0.00}");
            var (hud, data, attack) = (HUD.GetSingleton, GetComponent<GameobjectData>(), GetComponent<PlayerInput>().actions["Attack"]);
            transform.position = GameObject.Find("SavePoint").transform.position;
            yield return new WaitForSeconds(0.2f);
            yield return PressAktion($"at the save shrine the HUD shows: \"{hud.InfoText.text}\"");
            Debug.Log($"[host] rested at the shrine: health {data.Health:0}");
            transform.position = GameObject.Find("Hint").transform.position;
            yield return new WaitForSeconds(0.2f);
            yield return PressAktion($"at the hint the HUD shows: \"{hud.InfoText.text}\"");
            yield return PressAktion($"the hint reads: {hud.DialogMessage.TitleText.text}: \"{hud.DialogMessage.MessageText.text}\"");

            var scroller = GamePlayStatics.AutoScrollSystem;
            Debug.Log("[host] boarding the auto-scroller");
            transform.position = scroller.transform.position;
            transform.SetParent(scroller.transform);
            yield return new WaitUntil(() => hud.Bossbar.gameObject.activeSelf);
            Debug.Log($"[host] the scroller carried the ship into the boss zone at x {transform.position.x:0.0}: it holds the scroller at x {scroller.TargetPositionX:0}, the music plays {music.clip.name}");
            var spawner = FindObjectOfType<BossSpawner>();
            var boss = spawner.BossTemplate.Boss;
            Debug.Log($"[host] the boss is activated: {hud.BossName.text}, its bar at {hud.Bossbar.value:P0}; holding Attack");
            bool killed = false;
            spawner.OnBossKilled.AddListener(() => killed = true);
            attack.Press();
            yield return AimAt(boss.transform, 20f, () => killed);
            attack.Release();
            Debug.Log($"[host] the boss is destroyed after {boss.GetComponentInChildren<BulletHitCounter>(true).ProjectileHits} hits on its armour: "
                + $"OnBossKilled {(killed ? "fired" : "not fired")}, the bar {(hud.Bossbar.gameObject.activeSelf ? "shown" : "hidden")}, the scroller {(scroller.MoveToTarget ? "held" : "released")}, the music plays {music.clip.name}");
            transform.SetParent(null);
        }

        IEnumerator PressAktion(string seen)
        {
            Debug.Log($"[host] {seen}; pressing Aktion");
            Input.SetButton("Aktion", true);
            yield return null;
            Input.SetButton("Aktion", false);
            yield return null;
            yield return null;
        }
    }
}
