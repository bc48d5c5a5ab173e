/*
 * Finds a scene game object by name and moves it. The found object is kept between calls, so find
 * can be chained with moveTo or handed to expect, which reads it through gameObject().
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Selector
{
    public object _gameObject;
    public Selector()
    {
    }

    public virtual Selector find(object selector)
    {
        object name = selector;
        if (!(selector is string))
        {
            name = RuntimeServices.Coerce(name, typeof(string));
        }
        // GameObject.Find only sees active objects, and null is stored when none has this name.
        _gameObject = GameObject.Find((string)(name));
        return this;
    }
    
    public virtual void moveTo(object x, object y, object z)
    {
        Vector3 position = new Vector3(RuntimeServices.UnboxSingle(x), RuntimeServices.UnboxSingle(y), RuntimeServices.UnboxSingle(z));
        object transform = UnityRuntimeServices.GetProperty(_gameObject, "transform");
        RuntimeServices.SetProperty(transform, "position", (object)position);
        // Lets the UnityScript runtime carry the changed transform back to the _gameObject member.
        UnityRuntimeServices.PropagateValueTypeChanges(new UnityRuntimeServices.ValueTypeChange[]{new UnityRuntimeServices.MemberValueTypeChange(_gameObject, "transform", transform)});
    }
    
    [DuckTyped()]
    public virtual object gameObject()
    {
        return this._gameObject;
    }
    
    public virtual void Main()
    {
    }
}
