/*
 * Declares the contracts shared by gameplay, UI and procedural generation: ability activation,
 * bullet behaviours, ownership, tooltips, user-controlled input, and level and object modifiers.
 * The interfaces hold no implementation, so callers depend only on these members. Two
 * ability-modifier contracts differ only in their dictionary key, a string or a
 * ProceduralAbilityType.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem;

public interface IBasicAbilityController
{
    bool _CanCast();
    void _ActivateAbility();
    void _DeactivateAbility();
}

public interface IBulletBehavior
{
    void ProcessBehavior(BulletScript bullet);
    void OnBulletDisableBehavior(BulletScript bullet);
}

public interface IBulletPower
{
    void UpdatePower(float power);
}

public interface IInventoryBehavior
{
    void Initialize();
}

public interface IItemAttachmentObject
{
    void Attached(BasicItem item);
}

public interface IMasterUIElement
{
    string UIKey { get; }
    bool IsVisible { get; }
    void Show();
    void Hide();
}

public interface IModifierLevelElement
{
    /// <summary>
    /// Level modifiers receive the generator together with the whole array of level elements, while
    /// object modifiers act on a single GameobjectData.
    /// </summary>
    void ApplyLevelModifier(ProceduralLevelGenerator generator, IProceduralLevelElement[] levelElements);
    string Description { get; }
    string Name { get; }
    void Initialize(int difficulty);
}

public interface IModifierObjectElement
{
    void ApplyObjectModifier(GameobjectData gameObjectData);
    string Description { get; }
    string Name { get; }
    void Initialize(int difficulty);
}

public interface IObjectRandomizer
{
    void Apply();
    void CleanUp();
}

public interface IOwnable
{
    GameobjectData Owner { get; set; }
}

public interface IProceduralAbility
{
    void ModifyAbility(Dictionary<string, float> modifiers);
}

public interface IProceduralAbility2
{
    void ModifyAbility(Dictionary<ProceduralAbilityType, float> modifiers);
}

public interface IProceduralAbilityEntry
{
    void ModifyAbility(string key, float modifier);
}

public interface IProceduralLevelElement
{
    /// <summary>
    /// Tags an element with a nested LevelElementClassifier value. None is the first member and so
    /// the default.
    /// </summary>
    LevelElementClassifier Classifier { get; }
    string GeneratorMessage();
    /// <summary>
    /// Both generation steps return IEnumerator, so a caller can spread them over several frames,
    /// for example by passing them to StartCoroutine.
    /// </summary>
    IEnumerator GenerateLevelElements(ProceduralLevelGenerator proceduralLevelGenerator);
    IEnumerator FinalizeLevelElements(ProceduralLevelGenerator proceduralLevelGenerator);
    void CleanUp();
    void DebugGenerate(ProceduralLevelGenerator proceduralLevelGenerator);

    public enum LevelElementClassifier
    {
        None,
        Terrain,
        Spawn,
        Swarm
    }
}

public interface IProceduralLevelObject
{
    void Generate();
}

public interface IToolTipEntry
{
    void ApplyToolTip(Dictionary<string, string> toolTipInformation);
}

public interface IUserControllable
{
    /// <summary>
    /// PlayerInput comes from Unity's Input System package, which the using directive brings in.
    /// </summary>
    PlayerInput InputSystem { get; set; }
    bool UserControlled { get; set; }
    string ActivationButton { get; set; }
}
