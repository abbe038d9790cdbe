/*
 * Serializable prototype record giving ID, category and entity type, with the prefab loaded from
 * Resources by prefabID on first access while playing.
 */
using System;
using UnityEngine;
using Quavarel.UI;

public class UIPrototypeData : IUIPrototype {
    [SerializeField]
    protected string id;
    [SerializeField]
    protected string category;
    [SerializeField]
    protected UIEntityType entityType;

    [NonSerialized]
    protected GameObject prefab;

    [SerializeField]
    public string prefabID;

    public string ID {
        get {
            return id;
        }
        set {
            id = value;
        }
    }

    public string Category {
        get {
            return category;
        }
        set {
            category = value;
        }
    }

    public UIEntityType EntityType {
        get {
            return entityType;
        }
        set {
            entityType = value;
        }
    }

    /// <summary>
    /// The loaded prefab is cached in a non-serialized field; outside play mode nothing loads and
    /// the cached value, normally null, is returned, and a failed load is tried again on the next
    /// access.
    /// </summary>
    public object Prefab {
        get {
            if (prefab == null && Application.isPlaying) {
                prefab = Resources.Load<GameObject>(prefabID);
            }

            return prefab;
        }
    }
}
