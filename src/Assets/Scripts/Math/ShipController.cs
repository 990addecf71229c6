using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Moves the ship through whichever of Rigidbody or Rigidbody2D is attached. It routes ability
/// calls to ItemSlots grouped by their Identifier.
/// </summary>
public class ShipController : MonoBehaviour
{

    /// <summary>
    /// Collider parent of the ship. Collider will be set to same layer as ship
    /// </summary>
    public GameObject ColliderRoot;
    /// <summary>
    /// Speed of rotations
    /// </summary>
    public float rotationSpeed;

    /// <summary>
    /// Speed of ship in UGUS/second
    /// </summary>
    public Vector3 currentspeed;

    /// <summary>
    /// is Rigidbody 2D attached
    /// </summary>
    private Rigidbody2D _RigidBody2D;

    /// <summary>
    /// Is Rigidbody attached
    /// </summary>
    private Rigidbody _RigidBody;

    /// <summary>
    /// vector of movement direction 
    /// </summary>
    public Vector3 movement;

    /// <summary>
    /// Direction, where the ship is looking at
    /// </summary>
    public float targetRotation;

    /// <summary>
    /// How fast the ship is moving
    /// </summary>
    public float speed = 200f;

    /// <summary>
    /// if is true, the ship is restrained to the camera view
    /// </summary>
    public bool ScreenConstraint;
    /// <summary>
    /// Screen Boundary in which area the player can move
    /// </summary>
    public Vector2 ScreenBoundary;

    /// <summary>
    /// Ship Constructin 
    /// Used to Identify the ship, if the Construction and Information is in line with the ShipID
    /// for systems the ship is spawned from the factory
    /// thus the Information and ship of the factory is aussmed valid
    /// </summary>
    public Dictionary<String, List<ItemAttachmentInfo>> ShipInformation = new Dictionary<string, List<ItemAttachmentInfo>>();

    /// <summary>
    /// Extra transforms whose ItemSlots also join CoreGroups, for slots that are not children of
    /// this object.
    /// </summary>
    public List<Transform> AdditionalCores = new List<Transform>();

    /// <summary>
    /// Item slots of the ship, grouped by their identifier
    /// </summary>
    public Dictionary<String, List<ItemSlot>> CoreGroups = new Dictionary<string, List<ItemSlot>>();

    private void OnDrawGizmos()
    {
        if(ScreenConstraint)
        {
            
            // Only the vertical bound is drawn, as lines at fixed world x from 0 to 500.
            Gizmos.DrawLine(new Vector3(0, ScreenBoundary.y, transform.position.z), new Vector3(500, ScreenBoundary.y, transform.position.z));
            Gizmos.DrawLine(new Vector3(0, -ScreenBoundary.y, transform.position.z), new Vector3(500, -ScreenBoundary.y, transform.position.z));
        }
    }

    /// <summary>
    /// Backing field for IsVisible. Nothing in this class sets it.
    /// </summary>
    bool visible = false;
    /// <summary>
    /// Returns if ship is visable by any camera
    /// </summary>
    public bool IsVisible { get => visible; set => visible = value; }

    void Awake()
    {
        // Either body may be missing. Every later use checks which one exists.
        _RigidBody2D = GetComponent<Rigidbody2D>();
        _RigidBody = GetComponent<Rigidbody>();
        // Built once in Awake. Slots added later need another UpdateCoreGroups call.
        UpdateCoreGroups();

        if(ColliderRoot)
        {
            // Includes inactive children.
            foreach (var col in ColliderRoot.GetComponentsInChildren<Collider>(true))
            {                           
                col.gameObject.layer = gameObject.layer;
            }
        }
    }
    public void UpdateCoreGroups()
    {
        // Rebuilt from scratch. A slot found both under this object and under an AdditionalCores
        // transform is added twice.
        CoreGroups.Clear();

        ItemSlot[] slots = GetComponentsInChildren<ItemSlot>();
        for (int i = 0; i < slots.Length; i++)
        {
            string id = slots[i].Identifier;
            if (!CoreGroups.ContainsKey(id))
            {
                CoreGroups[id] = new List<ItemSlot>();
            }
            CoreGroups[id].Add(slots[i]);
        }

        for (int i = 0; i < AdditionalCores.Count; i++)
        {
            ItemSlot[] slots2 = AdditionalCores[i].GetComponentsInChildren<ItemSlot>();
            for (int j = 0; j < slots2.Length; j++)
            {
                string id2 = slots2[j].Identifier;
                if (!CoreGroups.ContainsKey(id2))
                {
                    CoreGroups[id2] = new List<ItemSlot>();
                }
                CoreGroups[id2].Add(slots2[j]);
            }
        }
    }

    private void OnDestroy()
    {
        
    }


    void OnTrigger()
    {
    }


    // Update is called once per frame
    private void Update()
    {
        
        // Clamps the ship to a box of plus or minus ScreenBoundary around the main camera.
        // Movement pointing further out is zeroed, but inward movement is kept, so the ship can
        // still move back.
        if (ScreenConstraint)
        {
            Vector3 campos = Camera.main.transform.position;
            Vector3 pos = transform.position;
            bool changePosition = false;

            if (transform.position.x > campos.x + ScreenBoundary.x)
            {
                pos.x = campos.x + ScreenBoundary.x;
                movement.x = Mathf.Min(movement.x, 0.0f);
                changePosition = true;
            }            
            if (transform.position.x < campos.x - ScreenBoundary.x)
            {
                pos.x = campos.x - ScreenBoundary.x;
                movement.x = Mathf.Max(movement.x, 0.0f);
                changePosition = true;
            }            
            if (transform.position.y > campos.y + ScreenBoundary.y)
            {
                pos.y = campos.y + ScreenBoundary.y;
                movement.y = Mathf.Min(movement.y, 0.0f);
                changePosition = true;
            }            
            if (transform.position.y < campos.y - ScreenBoundary.y)
            {
                pos.y = campos.y - ScreenBoundary.y;
                movement.y = Mathf.Max(movement.y, 0.0f);
                changePosition = true;
            }

            if (changePosition)
            {
                // Moved through the body rather than the transform.
                if (_RigidBody)
                    this._RigidBody.MovePosition(pos);
                if (_RigidBody2D)
                    _RigidBody2D.MovePosition(pos);
            }

        }


        // If both bodies exist, the 2D velocity wins because it is read last. It reaches
        // currentspeed with z set to 0.
        if (_RigidBody)
        {
            currentspeed = _RigidBody.velocity;
        }
        if (_RigidBody2D)
        {
            currentspeed = _RigidBody2D.velocity;
        }


    }

    /// <summary>
    /// movement is used once per physics step and then cleared, so callers must set it again every
    /// frame. Its z is never cleared.
    /// </summary>
    private void FixedUpdate()
    {
        if (_RigidBody)
        {
            if (_RigidBody.isKinematic)
            {
                // Kinematic bodies move movement * speed / 100 per step. For example, speed 200
                // and movement (1,0,0) give 2 units per FixedUpdate.
                _RigidBody.MovePosition(transform.position + movement * speed / 100.0f);
            }
            else
            {
                // Dynamic bodies are passed speed * 40 instead, for example 8000 at speed 200.
                Movement.MoveNoRotation(_RigidBody, movement, speed * 40);
            }
            // Only the 3D body is turned toward targetRotation.
            Movement.RotateTowardsObject(_RigidBody, targetRotation, rotationSpeed);
        }      

        if (_RigidBody2D)
        {
            Movement.MoveNoRotation(_RigidBody2D, movement, speed * 40);
        }

        movement.x = 0;
        movement.y = 0;
    }

    public void AddShipInfo(ItemAttachmentInfo info)
    {
        // Attachment info is grouped by ItemName, and a list is created on first use.
        if(ShipInformation.ContainsKey(info.ItemName))
        {
            ShipInformation[info.ItemName].Add(info);
        }
        else
        {
            ShipInformation[info.ItemName] = new List<ItemAttachmentInfo>();
            ShipInformation[info.ItemName].Add(info);
        }
        
    }
    public void RemoveShipInfo(ItemAttachmentInfo info)
    {
        // Removing under an unknown name still leaves an empty list stored for it.
        if (ShipInformation.ContainsKey(info.ItemName))
        {
            ShipInformation[info.ItemName].Remove(info);
        }
        else
        {
            ShipInformation[info.ItemName] = new List<ItemAttachmentInfo>();
            ShipInformation[info.ItemName].Remove(info);
        }
    }

    /// <summary>
    /// Fire bullet of selected ItemSlot
    /// </summary>
    /// <param name="item"></param>
    public void Attack(ItemSlot item)
    {
        // These per-slot calls do nothing when the slot has no matching component.
        item.GetComponentInChildren<BulletLauncherController>()?._FireBullet();
    }

    /// <summary>
    /// triggers the decent, if awakening is possible
    /// </summary>
    /// <param name="item"></param>
    public void AwakeAbility(ItemSlot item)
    {
        item.GetComponentInChildren<BasicAbility_Awakening>()?.AwakeAbility();
    }

    /// <summary>
    /// Activated Spells
    /// </summary>
    /// <param name="item"></param>
    public void ActivateSpell(ItemSlot item)
    {
        item.GetComponentInChildren<IBasicAbilityController>()?._ActivateAbility();
    }

    /// <summary>
    /// Deactivated Spells
    /// </summary>
    /// <param name="item"></param>
    public void DeactivateSpell(ItemSlot item)
    {
        item.GetComponentInChildren<IBasicAbilityController>()?._DeactivateAbility();
    }

    /// <summary>
    /// Activate Defense of selected ItemSlot
    /// </summary>
    /// <param name="item"></param>
    public void ActivateDefense(ItemSlot item)
    {
        item.GetComponentInChildren<BasicAbility_ShieldLike>()?._ActivateAbility();
    }

    /// <summary>
    /// Deactivate Defense of selected ItemSlot
    /// </summary>
    /// <param name="item"></param>
    public void DeactivateDefense(ItemSlot item)
    {
        item.GetComponentInChildren<BasicAbility_ShieldLike>()?._DeactivateAbility();
    }

    // --- Group-based API ---
    /// <summary>
    /// Fire all ItemSlots that have their Identifier matched to the specified category type
    /// </summary>
    public void _ActivateAbility(string Ability)
    {
        // Fires every slot in the group through Attack. An unknown group does nothing.
        if (CoreGroups.ContainsKey(Ability))
        {
            var group = CoreGroups[Ability];
            for (int i = 0; i < group.Count; i++)
            {
                Attack(group[i]);
            }
        }
    }

    /// <summary>
    /// Triggers the Decent of all ItemSlot with matching Category Type
    /// </summary>
    public void _AwakeAbility(string Ability)
    {
        if (CoreGroups.ContainsKey(Ability))
        {
            var group = CoreGroups[Ability];
            for (int i = 0; i < group.Count; i++)
            {
                AwakeAbility(group[i]);
            }
        }
    }

    /// <summary>
    /// Activates the Spell with the matching Category Type
    /// </summary>
    public void _ActivateSpell(string Ability)
    {
        _ActivateSpell(Ability, ItemActivationStyle.All);
    }

    public void _ActivateSpell(string Ability, ItemActivationStyle activationstyle)
    {
        if (CoreGroups.ContainsKey(Ability))
        {
            var group = CoreGroups[Ability];
            // Styles other than All and Random activate nothing.
            if(activationstyle == ItemActivationStyle.All)
            {
                for (int i = 0; i < group.Count; i++)
                {
                    ActivateSpell(group[i]);
                }
            }

            if (activationstyle == ItemActivationStyle.Random)
            {
                // Groups built by UpdateCoreGroups hold at least one slot, so the index is in
                // range.
                int indexRand = UnityEngine.Random.Range(0, group.Count);
                ActivateSpell(group[indexRand]);
            }
        }
    }

    /// <summary>
    /// Deactivates the Spell with the matching Category Type
    /// </summary>
    public void _DeactivateSpell(string Ability)
    {
        if (CoreGroups.ContainsKey(Ability))
        {
            var group = CoreGroups[Ability];
            for (int i = 0; i < group.Count; i++)
            {
                DeactivateSpell(group[i]);
            }
        }
    }

    /// <summary>
    /// Activates all Shields of the given category.
    /// </summary>
    public void _RaiseDefense(string Ability)
    {
        if (CoreGroups.ContainsKey(Ability))
        {
            var group = CoreGroups[Ability];
            for (int i = 0; i < group.Count; i++)
            {
                ActivateDefense(group[i]);
            }
        }
    }

    /// <summary>
    /// Deactivates all ItemSlot with the matching Category Type
    /// </summary>
    public void _LowerDefense(string Ability)
    {
        if (CoreGroups.ContainsKey(Ability))
        {
            var group = CoreGroups[Ability];
            for (int i = 0; i < group.Count; i++)
            {
                DeactivateDefense(group[i]);
            }
        }
    }

    public bool CanCastSpell(ItemSlot item)
    {
        // Being unable to find a controller counts as being unable to cast.
        return item.GetComponentInChildren<IBasicAbilityController>() != null && item.GetComponentInChildren<IBasicAbilityController>()._CanCast();
    }

    public bool CanCastSpell(string Ability)
    {
        if (CoreGroups.ContainsKey(Ability))
        {
            var group = CoreGroups[Ability];
            for (int i = 0; i < group.Count; i++)
            {
                // True as soon as any slot in the group can cast. An unknown group gives false.
                if (CanCastSpell(group[i]))
                    return true;
            }
        }
        return false;
    }
    public void EquipItem(BasicItem item, string CoreType, int slot = 0)
    {
        // An unknown core type or an out-of-range slot is silently ignored.
        if (CoreGroups.ContainsKey(CoreType) && slot >= 0 && slot < CoreGroups[CoreType].Count)
        {
            CoreGroups[CoreType][slot].IgnoreInitialItem = true;
            CoreGroups[CoreType][slot].Item = item;
        }
    }

    public void RemoveItem(string CoreType, int slot = 0)
    {
        if (CoreGroups.ContainsKey(CoreType) && slot >= 0 && slot < CoreGroups[CoreType].Count)
        {
            CoreGroups[CoreType][slot].IgnoreInitialItem = true;
            // Emptied with BasicItem.NullObject rather than null.
            CoreGroups[CoreType][slot].Item = BasicItem.NullObject;
        }
    }

}
