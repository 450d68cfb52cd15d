// Stand-in for the game's network layer, for a single client: ZDOID, ZDO (typed values by key and an
// owner), ZNetView, ZNet with its clock, ZNetScene with the prefabs by name, and Splatform's user id.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public struct ZDOID : IEquatable<ZDOID>
{
    public static readonly ZDOID None = new ZDOID(0L, 0U);
    public long UserID { get; }
    public uint ID { get; }
    public ZDOID(long userID, uint id) { UserID = userID; ID = id; }
    public bool Equals(ZDOID other) => UserID == other.UserID && ID == other.ID;
    public override bool Equals(object other) => other is ZDOID id && Equals(id);
    public override int GetHashCode() => UserID.GetHashCode() ^ ID.GetHashCode();
    public static bool operator ==(ZDOID a, ZDOID b) => a.Equals(b);
    public static bool operator !=(ZDOID a, ZDOID b) => !a.Equals(b);
    public override string ToString() => UserID + ":" + ID;
}

/// <summary>
/// GetSessionID returns a fixed 1 in this stub, so every ZDO made here starts owned by the local
/// client; the game generates a random id for each session.
/// </summary>
public static class ZDOMan
{
    /// <summary>This client's session id; a ZDO whose owner it is may be written here.</summary>
    public static long GetSessionID() => 1L;
}

public class ZDO
{
    private static uint nextId;
    private readonly Dictionary<string, object> values = new Dictionary<string, object>();
    private long owner = ZDOMan.GetSessionID();
    public ZDOID m_uid = new ZDOID(ZDOMan.GetSessionID(), ++nextId);
    public void SetOwner(long uid) => owner = uid;
    public bool IsOwner() => owner == ZDOMan.GetSessionID();
    public void Set(string name, bool value) => values[name] = value;
    public void Set(string name, long value) => values[name] = value;
    public void Set(string name, string value) => values[name] = value;
    public void Set(string name, Vector3 value) => values[name] = value;
    public void Set(string name, ZDOID value) => values[name] = value;
    private T Get<T>(string name, T defaultValue) => values.TryGetValue(name, out object value) && value is T typed ? typed : defaultValue;
    public bool GetBool(string name, bool defaultValue = false) => Get(name, defaultValue);
    public long GetLong(string name, long defaultValue = 0L) => Get(name, defaultValue);
    public string GetString(string name, string defaultValue = "") => Get(name, defaultValue);
    public Vector3 GetVec3(string name, Vector3 defaultValue) => Get(name, defaultValue);
    public ZDOID GetZDOID(string name) => Get(name, ZDOID.None);
    /// <summary>The stand-in's own: every key and value, for the host to show.</summary>
    public IEnumerable<KeyValuePair<string, object>> GetValues() => values.OrderBy(pair => pair.Key, StringComparer.Ordinal);
}

public class ZNetView : MonoBehaviour
{
    private ZDO m_zdo;
    private void Awake() { m_zdo = new ZDO(); }
    private void OnDestroy() { m_zdo = null; }
    public bool IsValid() => m_zdo != null;
    public ZDO GetZDO() => m_zdo;
    public bool IsOwner() => m_zdo != null && m_zdo.IsOwner();
    public void ClaimOwnership() { if (m_zdo != null) m_zdo.SetOwner(ZDOMan.GetSessionID()); }
}

public class ZNet : MonoBehaviour
{
    public static ZNet instance;
    /// <summary>
    /// Network time here is this fixed start plus Unity's time since launch; the game's network
    /// time is kept in step with the server's instead.
    /// </summary>
    private static readonly DateTime Start = new DateTime(2000, 1, 1);
    private void Awake() { instance = this; }
    /// <summary>Network time, which runs with game time.</summary>
    public DateTime GetTime() => Start.AddTicks((long)(Time.timeAsDouble * TimeSpan.TicksPerSecond));
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();
    private void Awake() { instance = this; }
    public GameObject GetPrefab(string name) => m_prefabs.FirstOrDefault(prefab => prefab && prefab.name == name);
}

namespace Splatform
{
    public struct PlatformUserID { }
}
