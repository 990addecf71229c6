/*
 * Turns the player's input into ship movement, steering and autoscroll control, and wires the
 * ship's equipment slots to the input actions. Awake publishes the instance statically and caches
 * its components. Equipment flows from the shared Equipment store into the ship's CoreGroups slots
 * (LoadEquipment → EquipItem → UpdateEquipment) and back (SaveEquipment); a kill resets the store.
 * Update reads mouse or stick input into ship.movement and ship.targetRotation each frame, while
 * FixedUpdate sets the autoscroll flags and spends mana. Every CoreGroups lookup takes element 0
 * of a named group, so each of those groups must hold at least one slot.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class Player : MonoBehaviour
{
    public enum MovementMode
    {
        SpaceShooter,
        FreeMovement
    }

    public MovementMode MovementType;
    public bool IgnoreEquipment;
    /// <summary>
    /// In SpaceShooter mode these amounts are subtracted from playerdata.Mana on every fixed step
    /// the matching action is held. A cost of 0.1 at 50 steps per second drains 5 mana per second.
    /// </summary>
    public float ManacostAccelerate;
    public float ManacostBrake;

    /// <summary>
    /// The most recently awakened Player replaces any earlier one, both here and in
    /// GamePlayStatics.CurrentPlayer.
    /// </summary>
    static Player player;
    PlayerInput playerInput;
    /// <summary>
    /// This flag is static, so it is shared by all players and kept across scenes. While it is
    /// true, mouse steering is skipped in Update.
    /// </summary>
    static bool useGamePad;
    public static int SaveID;
    public static bool validdeath;

    public ShipController ship;
    /// <summary>
    /// Unity's bool conversion treats a destroyed component as false, so this returns null after
    /// the player object is destroyed, not only before the first Awake.
    /// </summary>
    public static GameObject _Current
    {
        get
        {
            if (player)
            {
                return player.gameObject;
            }
            else
            {
                return null;
            }
        }
    }

    GameobjectData playerdata;

    public bool Interactible { get; internal set; }

    /// <summary>
    /// Caches the input, ship and data components. Every other method reads these fields and does
    /// not look the components up again, except UpdateEquipment, which fetches playerdata once
    /// more.
    /// </summary>
    void Awake()
    {
        player = this;
        GamePlayStatics.CurrentPlayer = this;
        playerInput = GetComponent<PlayerInput>();
        ship = GetComponent<ShipController>();
        playerdata = GetComponent<GameobjectData>();
    }
    private void Start()
    {
        // When the player is killed, the shared Equipment store is reset, unless IgnoreEquipment
        // is set.
        playerdata.OnKilled.AddListener(() => 
        {
            RemoveEquipment();
        });
        // InitializeEquipment runs once, one second after Start, instead of immediately.
        Invoke(nameof(InitializeEquipment),1f);
    }

    /// <summary>
    /// Only acts when this player is the collector and a ShipController exists. A null item is
    /// ignored. An item whose type is not Cores, Defense or Spell still triggers UpdateEquipment.
    /// </summary>
    void EquipItem(BasicItem item, Player collector)
    {
        if (item == null) return;
        if(collector == this)
        {
            if(ship)
            {
                if(item.itemType == ItemType.Cores)
                {
                    // IgnoreInitialItem is set before Item is assigned in every branch.
                    ship.CoreGroups["MainCore"][0].IgnoreInitialItem = true;
                    ship.CoreGroups["MainCore"][0].Item = item;
                }
                if (item.itemType == ItemType.Defense)
                {
                    ship.CoreGroups["DefenseCore"][0].IgnoreInitialItem = true;
                    ship.CoreGroups["DefenseCore"][0].Item = item;
                }
                if (item.itemType == ItemType.Spell)
                {
                    ItemSlot spell1 = ship.CoreGroups["Spell_1"][0];
                    ItemSlot spell2 = ship.CoreGroups["Spell_2"][0];

                    // A spell goes into the first spell slot whose current item is not a spell.
                    // When both slots already hold spells, the new item is not equipped. Each
                    // slot's current item is read to make this check.
                    if (spell1.Item.itemType != ItemType.Spell)
                    {
                        spell1.IgnoreInitialItem = true;
                        spell1.Item = item;
                    }
                    else if (spell2.Item.itemType != ItemType.Spell)
                    {
                        spell2.IgnoreInitialItem = true;
                        spell2.Item = item;
                    }
                }
                // Re-runs the input wiring after every equip, so LoadEquipment can trigger it up
                // to four times.
                UpdateEquipment();
            }
        }
    }

    /// <summary>
    /// Copies the four stored items into the ship's slots in a fixed order: main core, defense
    /// core, then Spell1 before Spell2. Because of the spell-slot rule in EquipItem, the stored
    /// Spell1 is tried first.
    /// </summary>
    public void LoadEquipment()
    {
        if (IgnoreEquipment) return;
        Equipment equip = Equipment.GetEquipment;
        EquipItem(equip.MainCore, this);      
        EquipItem(equip.DefenseCore, this);
        EquipItem(equip.Spell1, this);
        EquipItem(equip.Spell2, this);
    }
    /// <summary>
    /// Mirrors LoadEquipment by writing the item in element 0 of each of the four slot groups back
    /// to the shared store.
    /// </summary>
    public void SaveEquipment()
    {
        if (IgnoreEquipment) return;
        Equipment equip = Equipment.GetEquipment;
        equip.MainCore = ship.CoreGroups["MainCore"][0].Item;
        equip.DefenseCore = ship.CoreGroups["DefenseCore"][0].Item;
        equip.Spell1 = ship.CoreGroups["Spell_1"][0].Item;
        equip.Spell2 = ship.CoreGroups["Spell_2"][0].Item;
    }
    public void RemoveEquipment()
    {
        if (IgnoreEquipment) return;
        Equipment.GetEquipment.ResetEquipment();
    }
    /// <summary>
    /// Runs the normal wiring first, then switches user control off for everything under the
    /// DefaultAttack and DefaultDefense slots. This overrides the fallback rule in UpdateEquipment
    /// until UpdateEquipment is called again.
    /// </summary>
    void InitializeEquipment()
    {
        UpdateEquipment();
        IUserControllable[] componentsInChildren = ship.CoreGroups["DefaultAttack"][0].GetComponentsInChildren<IUserControllable>(true);
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            componentsInChildren[i].UserControlled = false;
        }

        componentsInChildren = ship.CoreGroups["DefaultDefense"][0].GetComponentsInChildren<IUserControllable>(true);
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            componentsInChildren[i].UserControlled = false;
        }
    }
    /// <summary>
    /// Assigns the player's PlayerInput and an activation action name to every IUserControllable in
    /// each slot, including inactive ones: "Attack" for the main core, "Defense" for the defense
    /// core, and "Spell1" / "Spell2" for the spells. The default weapons are user controlled only
    /// while their core slot has no controllable component. Ownership of all IOwnable parts is then
    /// reassigned.
    /// </summary>
    public void UpdateEquipment()
    {
        playerdata = GetComponent<GameobjectData>();

        IUserControllable[] componentsInChildren = ship.CoreGroups["MainCore"][0].GetComponentsInChildren<IUserControllable>(true);
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            componentsInChildren[i].InputSystem = playerInput;
            componentsInChildren[i].ActivationButton = "Attack";
            componentsInChildren[i].UserControlled = true;
        }

        IUserControllable[] defaultAttackControllables = ship.CoreGroups["DefaultAttack"][0].GetComponentsInChildren<IUserControllable>(true);
        for (int i = 0; i < defaultAttackControllables.Length; i++)
        {
            defaultAttackControllables[i].InputSystem = playerInput;
            defaultAttackControllables[i].ActivationButton = "Attack";
            // Example: if MainCore holds no controllable component, componentsInChildren.Length is
            // 0, so the default attack is fired by "Attack". If MainCore holds one, the default
            // attack stays inactive.
            defaultAttackControllables[i].UserControlled = componentsInChildren.Length == 0;
        }

        IUserControllable[] componentsInChildren3 = ship.CoreGroups["DefenseCore"][0].GetComponentsInChildren<IUserControllable>(true);
        for (int i = 0; i < componentsInChildren3.Length; i++)
        {
            componentsInChildren3[i].InputSystem = playerInput;
            componentsInChildren3[i].ActivationButton = "Defense";
            componentsInChildren3[i].UserControlled = true;
        }

        // componentsInChildren is reused from here on. The MainCore result must be read before
        // this point, which is why the default attack is handled first.
        componentsInChildren = ship.CoreGroups["DefaultDefense"][0].GetComponentsInChildren<IUserControllable>(true);
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            componentsInChildren[i].InputSystem = playerInput;
            componentsInChildren[i].ActivationButton = "Defense";
            componentsInChildren[i].UserControlled = componentsInChildren3.Length == 0;
        }

        // The spell slots have no default fallback, so their components are always set as user
        // controlled.
        componentsInChildren = ship.CoreGroups["Spell_1"][0].GetComponentsInChildren<IUserControllable>(true);
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            componentsInChildren[i].InputSystem = playerInput;
            componentsInChildren[i].UserControlled = true;
            componentsInChildren[i].ActivationButton = "Spell1";
        }

        componentsInChildren = ship.CoreGroups["Spell_2"][0].GetComponentsInChildren<IUserControllable>(true);
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            componentsInChildren[i].InputSystem = playerInput;
            componentsInChildren[i].UserControlled = true;
            componentsInChildren[i].ActivationButton = "Spell2";
        }

        //Ownables
        IOwnable[] componentsInChildren2 = ship.GetComponentsInChildren<IOwnable>(true);
        // Every IOwnable under the ship, including inactive ones, is owned by this player's
        // GameobjectData, so newly equipped parts are credited to the player.
        foreach (var item in componentsInChildren2)
        {
            item.Owner = playerdata;
        }
    }
    /// <summary>
    /// MouseSensitivity scales the mouse offset before clamping. MouseZDepth is the distance from
    /// the camera at which the cursor is turned into a world point.
    /// </summary>
    public float MouseSensitivity = 2.0f;
    public float MouseZDepth = 40.0f;

    // Update is called once per frame
    void Update()
    {
        // Nothing below runs until Interactible is set, including the menu toggle.
        if (!Interactible) return;
        if (!useGamePad)
        {
            var mouseMovementAction = playerInput.actions["MouseMovement"];
            if(mouseMovementAction.enabled)
            {
                Vector3 mousePos = mouseMovementAction.ReadValue<Vector2>();
                // A zero screen position, the exact bottom-left corner, is treated as no input.
                if (mousePos.sqrMagnitude != 0)
                {
                    Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(mousePos + new Vector3(0, 0, MouseZDepth));
                    // Lerp with 0.01 keeps 1% of the offset to the cursor. A cursor 20 units to
                    // the right gives diff.x = 0.2, times a sensitivity of 2 gives 0.4. A cursor
                    // 100 units to the right gives 2, which is clamped to 1.
                    Vector3 diff = (Vector3.Lerp(transform.position, mouseWorldPos, 0.01f) - transform.position);
                    ship.movement.x = Mathf.Clamp(diff.x * MouseSensitivity, -1.0f, 1.0f);
                    ship.movement.y = Mathf.Clamp(diff.y * MouseSensitivity, -1.0f, 1.0f);
                    if (playerInput.actions["Focus"].IsPressed())
                    {
                        // Holding Focus halves the clamped movement, for example (1, 0.4) becomes
                        // (0.5, 0.2).
                        ship.movement *= 0.5f;
                    }
                    if (MovementType == MovementMode.FreeMovement && !playerInput.actions["Stop Rotation"].IsPressed())
                    {
                        // The rotation follows the movement direction in degrees: movement (0, 1)
                        // gives 90, and (-1, 0) gives 180.
                        float angle = Mathf.Atan2(ship.movement.y, ship.movement.x) * Mathf.Rad2Deg;
                        ship.targetRotation = angle;
                    }
                }
            }
        }
        else
        {
            // Gamepad mode ends only when InputManagement reports that no gamepad is connected.
            if (!InputManagement.Instance.HasGamepad)
            {
                useGamePad = false;
            }
        }

        // This runs after mouse steering in the same frame, so a non-zero Movement value
        // overwrites the movement and rotation set from the mouse.
        var movementAction = playerInput.actions["Movement"];
        if (movementAction.enabled)
        {
            Vector2 value = movementAction.ReadValue<Vector2>();
            if (value.sqrMagnitude != 0)
            {
                // Any non-zero Movement input while a gamepad is connected switches to gamepad
                // mode. From the next frame on, mouse steering is skipped.
                if (InputManagement.Instance.HasGamepad)
                {
                    useGamePad = true;
                }

                ship.movement.x = Mathf.Clamp(value.x, -1.0f, 1.0f);
                ship.movement.y = Mathf.Clamp(value.y, -1.0f, 1.0f);
                if (playerInput.actions["Focus"].IsPressed())
                {
                    ship.movement *= 0.5f;
                }
                if (MovementType == MovementMode.FreeMovement && !playerInput.actions["Stop Rotation"].IsPressed())
                {
                    float angle = Mathf.Atan2(ship.movement.y, ship.movement.x) * Mathf.Rad2Deg;
                    ship.targetRotation = angle;
                }
            }
        }

        // Each press toggles the "LeaveScreen" UI element between shown and hidden.
        if (playerInput.actions["Menu"].WasPressedThisFrame())
        {
            if(!MasterUIManager.IsVisible("LeaveScreen"))
            {
                MasterUIManager.ShowUIElement("LeaveScreen");
            }
            else
            {
                MasterUIManager.HideUIElement("LeaveScreen");
            }
        }
    }

    /// <summary>
    /// Both flags are cleared on every fixed step and set again only while their action is held, so
    /// releasing a key stops the effect on the next step. Accelerate and Brake can be held
    /// together, which sets both flags and charges both costs.
    /// </summary>
    private void FixedUpdate()
    {
        //Autoscroll
        if (MovementType == MovementMode.SpaceShooter)
        {
            GamePlayStatics.AutoScrollSystem.Brake = false;
            GamePlayStatics.AutoScrollSystem.Accelerate = false;
            if (playerInput.actions["Accelerate"].IsPressed())
            {
                GamePlayStatics.AutoScrollSystem.Accelerate = true;
                playerdata.Mana -= ManacostAccelerate;
            }
            if (playerInput.actions["Brake"].IsPressed())
            {
                GamePlayStatics.AutoScrollSystem.Brake = true;
                playerdata.Mana -= ManacostBrake;
            }
        }
    }

    public void ShowWin()
    {
        // Only activates the HUD's win message object. Nothing else about game state changes here.
        HUD.GetSingleton.WinMessage.SetActive(true);
    }
}
