// Stand-in for the game's taming and creature AI: Tameable (hover text, petting, hunger, the consume
// callback, the pet's name, saddles), Sadle, BaseAI with MonsterAI (follows its target) and
// AnimalAI, and Procreation.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public interface TextReceiver
{
    string GetText();
    void SetText(string text);
}

public class Tameable : MonoBehaviour, TextReceiver
{
    /// <summary>Seconds of network time that a meal lasts.</summary>
    public float m_fedDuration = 30f;
    public ItemDrop m_saddleItem;
    public Sadle m_saddle;
    private Character Character => GetComponent<Character>();
    private ZDO Zdo { get { ZNetView view = GetComponent<ZNetView>(); return view && view.IsValid() ? view.GetZDO() : null; } }
    private void Awake()
    {
        MonsterAI ai = GetComponent<MonsterAI>();
        if (ai) ai.m_onConsumedItem = OnConsumedItem;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverText()
    {
        if (Zdo == null) return "";
        string text = Character.GetHoverName();
        if (!Character.IsTamed()) return Localization.instance.Localize(text + " ( $hud_wild )");
        text += " ( $hud_tame, " + (IsHungry() ? "$hud_tamehungry" : "$hud_tamehappy") + " )"
            + "\n[<color=yellow><b>E</b></color>] $hud_pet"
            + "\n[<color=yellow><b>Shift + E</b></color>] $hud_rename";
        return Localization.instance.Localize(text);
    }
    /// <summary>The game's own reaction to E on a tamed animal: it is petted.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Interact(Humanoid user, bool hold, bool alt)
    {
        if (Zdo == null || hold || !Character.IsTamed()) return false;
        if (MessageHud.instance) MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, Character.GetHoverName() + " $hud_tamelove");
        return true;
    }
    public bool IsHungry()
    {
        if (Zdo == null || !ZNet.instance) return false;
        DateTime lastFeeding = new DateTime(Zdo.GetLong("TameLastFeeding", 0L));
        return (ZNet.instance.GetTime() - lastFeeding).TotalSeconds > m_fedDuration;
    }
    private void OnConsumedItem(ItemDrop item)
    {
        if (Zdo != null && ZNet.instance) Zdo.Set("TameLastFeeding", ZNet.instance.GetTime().Ticks);
    }
    public string GetText() => Zdo != null ? Zdo.GetString("TamedName", "") : "";
    public void SetText(string text) { if (Zdo != null) Zdo.Set("TamedName", text); }
    public bool HaveSaddle() => m_saddle && Zdo != null && Zdo.GetBool("HaveSaddle", false);
    /// <summary>Fits the matching saddle item, taken from the user's inventory.</summary>
    public bool UseItem(Humanoid user, ItemDrop.ItemData item)
    {
        if (!m_saddle || !m_saddleItem || HaveSaddle() || item.m_shared.m_name != m_saddleItem.m_itemData.m_shared.m_name) return false;
        if (!user.GetInventory().RemoveOneItem(item)) return false;
        Zdo.Set("HaveSaddle", true);
        return true;
    }
    /// <summary>Takes the saddle off, back into the user's inventory or else onto the ground.</summary>
    public void DropSaddle(Humanoid user)
    {
        if (!HaveSaddle()) return;
        Zdo.Set("HaveSaddle", false);
        ItemDrop.ItemData saddle = m_saddleItem.m_itemData.Clone();
        saddle.m_stack = 1;
        if (!user.GetInventory().AddItem(saddle)) ItemDrop.DropItem(saddle, 1, transform.position + Vector3.up, Quaternion.identity);
    }
}

public class Sadle : MonoBehaviour
{
    public Tameable m_tambable;
    /// <summary>The alternative interaction removes the saddle; riding is the game's own and not part of this stand-in.</summary>
    public bool Interact(Humanoid character, bool repeat, bool alternative)
    {
        if (repeat || !alternative || !m_tambable) return false;
        m_tambable.DropSaddle(character);
        return true;
    }
}

public class BaseAI : MonoBehaviour
{
    protected Character Character => GetComponent<Character>();
    /// <summary>Only the client that owns the creature's ZDO runs its AI.</summary>
    private void Update()
    {
        ZNetView view = GetComponent<ZNetView>();
        if (view && view.IsValid() && view.IsOwner()) UpdateAI(Time.deltaTime);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual bool UpdateAI(float dt) => Character && !Character.IsDead();
    /// <summary>Movement is made step by step in UpdateAI, so nothing carries on once it is skipped.</summary>
    public void StopMoving() { }
}

public class MonsterAI : BaseAI
{
    public List<ItemDrop> m_consumeItems = new List<ItemDrop>();
    public Action<ItemDrop> m_onConsumedItem;
    public float m_speed = 5f, m_followDistance = 2.5f;
    private GameObject m_follow;
    public void SetFollowTarget(GameObject go) => m_follow = go;
    public GameObject GetFollowTarget() => m_follow;
    /// <summary>Walks toward the follow target until it is within the follow distance.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool UpdateAI(float dt)
    {
        if (!base.UpdateAI(dt)) return false;
        if (!m_follow) return true;
        Vector3 offset = m_follow.transform.position - transform.position; offset.y = 0f;
        float distance = offset.magnitude;
        if (distance <= m_followDistance) return true;
        transform.position += offset / distance * Mathf.Min(m_speed * dt, distance - m_followDistance);
        transform.rotation = Quaternion.LookRotation(offset, Vector3.up);
        return true;
    }
}

public class AnimalAI : BaseAI { }

public class Procreation : MonoBehaviour
{
    private ZDO Zdo { get { ZNetView view = GetComponent<ZNetView>(); return view && view.IsValid() ? view.GetZDO() : null; } }
    public bool IsPregnant() => Zdo != null && Zdo.GetLong("pregnant", 0L) != 0L;
    public void MakePregnant() { if (Zdo != null && ZNet.instance) Zdo.Set("pregnant", ZNet.instance.GetTime().Ticks); }
}
