/*
 * A static registry that maps each of three fixed identifiers to one Inventory, shared by the
 * whole program. Registering an identifier again replaces the earlier inventory. GetInventory
 * throws InvalidOperationException for an identifier that is not registered, so callers that may
 * run before registration can check ContainsInventory first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public static class InventoryService
{
    public enum InventoryIdentifiers { MainInventory, Equipment, Storage }; 

    static Dictionary<InventoryIdentifiers, Inventory> Inventories = new Dictionary<InventoryIdentifiers, Inventory>();

    public static void RegisterInventory(Inventory inventory, InventoryIdentifiers identifier)
    {
        Inventories[identifier] = inventory;
    } 

    public static bool ContainsInventory(InventoryIdentifiers identifier)
    {
        return Inventories.ContainsKey(identifier);
    }

    public static Inventory GetInventory(InventoryIdentifiers identifier)
    {
        if (Inventories.TryGetValue(identifier, out var res))
            return res;

        throw new System.InvalidOperationException($"Inventory not registered with identifier: {identifier.ToString()}");
    }


}
