/*
 * Base class for persisted components: Awake adds each instance to a shared static list and loads
 * it through SaveManager. Subclasses expose their data type, live object and empty object. Reset
 * overwrites every listed object with its empty object and saves each one, while SaveObjects
 * forces a SaveManager save.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class InGameSerializedObject : FunBehaviour {
    static public List<InGameSerializedObject> ObjectsToSerialize = new List<InGameSerializedObject>();

    

    /// <summary>
    /// Destroying any one object empties the whole shared list, not only its own entry.
    /// </summary>
    protected virtual void OnDestroy() {
        ObjectsToSerialize.Clear();
    }

    public void ResetData() {
        SerializedObject = EmptySerializedObject;
    }


    public abstract Type SerializeType { get; }

    public abstract object SerializedObject { get; set; }

    public abstract object EmptySerializedObject { get; set; }

    protected override void Awake() {
        base.Awake();
        ObjectsToSerialize.Add(this);
        Load();
    }
    
    static public void SaveObjects(bool localOnly = false) {
        SaveManager.Instance.OnForceSave(false, localOnly);
    }


    static public void Reset() {
        foreach (InGameSerializedObject obj in ObjectsToSerialize) {
            obj.SaveEmpty();
        }
    }

    protected virtual void Save() {
        SaveManager.Instance.OnFileSave(this);
    }


    protected virtual void SaveEmpty() {
        SerializedObject = EmptySerializedObject;
        Save();
    }

    protected virtual void Load() {
        SaveManager.Instance.Load(this);
    }
    
}
