// Stand-in for the game's characters: Character (the registry behind GetAllCharacters, health, tamed
// state, ground and water checks), Humanoid (inventory, hand items, attacks) and Player, whose local
// instance each frame does what the game's player does with input: hover, E, attack and mouse look.
// EffectList and ZSyncAnimation are plain stand-ins for effects and synced animation triggers.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Character : MonoBehaviour
{
    private static readonly List<Character> s_characters = new List<Character>();
    private static readonly int s_solidMask = LayerMask.GetMask("Default", "terrain", "piece", "static_solid", "vehicle");
    public string m_name = "";
    private float m_health = 100f;
    protected ZNetView m_nview;
    protected Rigidbody m_body;
    protected virtual void Awake() { s_characters.Add(this); m_nview = GetComponent<ZNetView>(); m_body = GetComponent<Rigidbody>(); }
    protected virtual void OnDestroy() { s_characters.Remove(this); }
    public static List<Character> GetAllCharacters() => s_characters;
    /// <summary>The tamed name when one is set, else the localized m_name.</summary>
    public string GetHoverName()
    {
        Tameable tameable = GetComponent<Tameable>();
        string text = tameable ? tameable.GetText() : "";
        return string.IsNullOrEmpty(text) ? Localization.instance.Localize(m_name) : text;
    }
    public bool IsTamed() => m_nview && m_nview.IsValid() && m_nview.GetZDO().GetBool("tamed", false);
    public void SetTamed(bool tamed) { if (m_nview && m_nview.IsValid()) m_nview.GetZDO().Set("tamed", tamed); }
    public void SetHealth(float health) => m_health = health;
    public bool IsDead() => m_health <= 0f;
    public float GetRadius()
    {
        Collider collider = GetComponentInChildren<Collider>();
        if (!collider) return .5f;
        Vector3 extents = collider.bounds.extents;
        return Mathf.Max(extents.x, extents.z);
    }
    /// <summary>Something solid lies within .2 m below the feet.</summary>
    public bool IsOnGround()
    {
        foreach (RaycastHit hit in Physics.RaycastAll(transform.position + Vector3.up * .3f, Vector3.down, .5f, s_solidMask, QueryTriggerInteraction.Ignore))
            if (!hit.collider.transform.IsChildOf(transform)) return true;
        return false;
    }
    /// <summary>The sea's surface is at y = 0; a swimmer's feet are more than 1 m below it.</summary>
    public bool IsSwimming() => transform.position.y < -1f;
    public void StopMovementXZ() { if (m_body) m_body.velocity = new Vector3(0f, m_body.velocity.y, 0f); }
}

public class Humanoid : Character
{
    private readonly Inventory m_inventory = new Inventory();
    public EffectList m_consumeItemEffects = new EffectList();
    public ItemDrop.ItemData m_rightItem;
    private ItemDrop.ItemData m_hiddenRightItem;
    private float m_attackUntil = -1f;
    public Inventory GetInventory() => m_inventory;
    /// <summary>True when it hid an item.</summary>
    public bool HideHandItems(bool onlyRightHand = false, bool animation = true)
    {
        // Both arguments are ignored and only the right-hand item is hidden here; in the game the
        // left hand is hidden too unless onlyRightHand is set, and animation chooses whether the
        // hide is animated.
        if (m_rightItem == null) return false;
        m_hiddenRightItem = m_rightItem; m_rightItem = null;
        return true;
    }
    public void ShowHandItems(bool onlyRightHand = false, bool animation = true)
    {
        if (m_hiddenRightItem == null) return;
        m_rightItem = m_hiddenRightItem; m_hiddenRightItem = null;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool StartAttack(Character target, bool secondaryAttack)
    {
        // The target and secondaryAttack are ignored and every attack lasts a fixed .6 s with no
        // damage dealt; in the game the attack comes from the weapon in hand or the unarmed
        // attack.
        if (InAttack() || IsDead()) return false;
        m_attackUntil = Time.time + .6f;
        Console.WriteLine(name + ": attack");
        return true;
    }
    public bool InAttack() => Time.time < m_attackUntil;
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    private static readonly List<Player> s_players = new List<Player>();
    /// <summary>The head, where the host places the camera; the player's pitch turns it.</summary>
    public Transform m_eye;
    public bool m_inDodge, m_teleporting;
    private float m_lookYaw, m_lookPitch;
    private GameObject m_hovering;
    protected override void Awake()
    {
        base.Awake();
        s_players.Add(this);
        m_eye = Child(transform, "Eye", new Vector3(0f, 1.6f, 0f));
        // The right arm, by the bone names of the game's player skeleton.
        Transform bone = Child(Child(transform, "Visual", Vector3.zero), "Armature", Vector3.zero);
        bone = Child(Child(Child(bone, "Hips", new Vector3(0f, 1f, 0f)), "Spine", new Vector3(0f, .15f, 0f)), "Spine1", new Vector3(0f, .15f, 0f));
        bone = Child(Child(bone, "Spine2", new Vector3(0f, .15f, 0f)), "RightShoulder", new Vector3(.08f, .05f, 0f));
        bone = Child(Child(bone, "RightArm", new Vector3(.12f, 0f, 0f)), "RightForeArm", new Vector3(0f, -.28f, 0f));
        Child(bone, "RightHand", new Vector3(0f, -.26f, 0f));
    }
    private static Transform Child(Transform parent, string name, Vector3 localPosition)
    {
        Transform child = new GameObject(name).transform;
        child.SetParent(parent, false); child.localPosition = localPosition;
        return child;
    }
    protected override void OnDestroy() { base.OnDestroy(); s_players.Remove(this); }
    public static List<Player> GetAllPlayers() => s_players;
    public bool InDodge() => m_inDodge;
    public bool IsTeleporting() => m_teleporting;
    public ZDOID GetZDOID() => m_nview && m_nview.IsValid() ? m_nview.GetZDO().m_uid : ZDOID.None;
    public GameObject GetHoverObject() => m_hovering;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetMouseLook(Vector2 mouseLook)
    {
        m_lookYaw += mouseLook.x * 2f;
        m_lookPitch = Mathf.Clamp(m_lookPitch - mouseLook.y * 2f, -89f, 89f);
        ApplyLook();
    }
    /// <summary>Turns the view along a direction at once.</summary>
    public void SetLookDir(Vector3 direction)
    {
        m_lookYaw = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
        m_lookPitch = -Mathf.Atan2(direction.y, new Vector2(direction.x, direction.z).magnitude) * Mathf.Rad2Deg;
        ApplyLook();
    }
    private void ApplyLook()
    {
        transform.rotation = Quaternion.Euler(0f, m_lookYaw, 0f);
        m_eye.localRotation = Quaternion.Euler(m_lookPitch, 0f, 0f);
    }
    private void Update()
    {
        if (this != m_localPlayer || IsDead()) return;
        UpdateHover();
        // E reaches only a Tameable in this stub; in the game the player interacts with whatever
        // interactable object it hovers.
        if (Input.GetKeyDown(KeyCode.E) && m_hovering) {
            Tameable tameable = m_hovering.GetComponentInParent<Tameable>();
            if (tameable) tameable.Interact(this, false, Input.GetKey(KeyCode.LeftAlt));
        }
        if (Input.GetMouseButtonDown(0)) PlayerAttackInput();
        SetMouseLook(new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y")));
    }
    /// <summary>The nearest object within 5 m along the camera's ray, this player aside.</summary>
    private void UpdateHover()
    {
        m_hovering = null;
        Camera camera = Camera.main;
        if (!camera) return;
        float best = float.MaxValue;
        foreach (RaycastHit hit in Physics.RaycastAll(camera.transform.position, camera.transform.forward, 5f, -1, QueryTriggerInteraction.Ignore)) {
            if (hit.collider.transform.IsChildOf(transform) || hit.distance >= best) continue;
            Character character = hit.collider.GetComponentInParent<Character>();
            m_hovering = character ? character.gameObject : hit.collider.gameObject; best = hit.distance;
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PlayerAttackInput() => StartAttack(null, false);
}

public class EffectList
{
    /// <summary>Effects are visual and audible only; nothing is spawned here.</summary>
    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f, int variant = -1, ZDOID parentId = default) => new GameObject[0];
}

public class ZSyncAnimation : MonoBehaviour
{
    public void SetTrigger(string name)
    {
        Animator animator = GetComponentInChildren<Animator>();
        if (animator) animator.SetTrigger(name);
        Console.WriteLine(gameObject.name + " animation: " + name);
    }
}
