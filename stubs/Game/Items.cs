// Stand-in for the game's items: ItemDrop with its ItemData and shared data, DropItem putting an item
// into the world, and an Inventory of stacks with a fixed number of slots.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class SharedData
    {
        public string m_name = "";
        public int m_maxStackSize = 1;
    }

    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public int m_stack = 1;
        public GameObject m_dropPrefab;
        public ItemData Clone() => (ItemData)MemberwiseClone();
    }

    public static ItemDrop DropItem(ItemData item, int amount, Vector3 position, Quaternion rotation)
    {
        // A bare object named after the drop prefab is made here, without the prefab's model or
        // physics; the game instantiates the item's drop prefab.
        GameObject go = new GameObject(item.m_dropPrefab ? item.m_dropPrefab.name : item.m_shared.m_name);
        go.transform.position = position; go.transform.rotation = rotation;
        ItemDrop drop = go.AddComponent<ItemDrop>();
        drop.m_itemData = item.Clone(); drop.m_itemData.m_stack = amount;
        Console.WriteLine("dropped: " + go.name + " x" + amount + " at " + position);
        return drop;
    }
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    public int m_width = 8, m_height = 4;
    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;
    public bool ContainsItem(ItemDrop.ItemData item) => m_inventory.Contains(item);
    public bool RemoveOneItem(ItemDrop.ItemData item)
    {
        if (!m_inventory.Contains(item) || item.m_stack <= 0) return false;
        if (--item.m_stack == 0) m_inventory.Remove(item);
        return true;
    }
    /// <summary>Fills stacks of the same item first, then a free slot; false when it does not fit.</summary>
    public bool AddItem(ItemDrop.ItemData item)
    {
        int room = 0;
        foreach (ItemDrop.ItemData stack in m_inventory) if (stack.m_shared.m_name == item.m_shared.m_name) room += Math.Max(0, stack.m_shared.m_maxStackSize - stack.m_stack);
        if (room < item.m_stack && m_inventory.Count >= m_width * m_height) return false;
        int left = item.m_stack;
        foreach (ItemDrop.ItemData stack in m_inventory)
            if (left > 0 && stack.m_shared.m_name == item.m_shared.m_name) {
                int moved = Math.Min(left, Math.Max(0, stack.m_shared.m_maxStackSize - stack.m_stack));
                stack.m_stack += moved; left -= moved;
            }
        if (left > 0) { item.m_stack = left; m_inventory.Add(item); }
        return true;
    }
}
