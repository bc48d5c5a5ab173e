/*
 * Takes the place of Unity's Input. While Gunpowder.currentSimulation holds a simulation it
 * returns simulated values; otherwise it passes each call through to UnityEngine.Input. A
 * non-empty simulation fully replaces real input, so any axis, button or key it does not name
 * reads as 0 or false.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;


[Serializable]
public class Wrapper
{
    public Wrapper()
    {
    }
    
    public virtual float GetAxis(object axis)
    {
        float value = 0f;
        float result;
        // While any simulation plays, an axis the direction does not match gives 0; e.g. "left"
        // gives -0.1 on "Horizontal" and 0 on "Vertical".
        if (Gunpowder.currentSimulation.Count != 0)
        {
            object direction = Gunpowder.currentSimulation["direction"];
            if (RuntimeServices.EqualityOperator(direction, "forward") && RuntimeServices.EqualityOperator(axis, "Vertical"))
            {
                value = 0.1f;
            }
            else if (RuntimeServices.EqualityOperator(direction, "backward") && RuntimeServices.EqualityOperator(axis, "Vertical"))
            {
                value = -0.1f;
            }
            else if (RuntimeServices.EqualityOperator(direction, "left") && RuntimeServices.EqualityOperator(axis, "Horizontal"))
            {
                value = -0.1f;
            }
            else if (RuntimeServices.EqualityOperator(direction, "right") && RuntimeServices.EqualityOperator(axis, "Horizontal"))
            {
                value = 0.1f;
            }
            
            result = value;
        }
        else
        {
            object axisName = axis;
            if (!(axis is string))
            {
                axisName = RuntimeServices.Coerce(axisName, typeof(string));
            }
            result = Input.GetAxis((string)(axisName));
        }

        return result;
    }
    
    public virtual bool GetButton(object buttonName)
    {
        bool result;
        if (Gunpowder.currentSimulation.Count != 0)
        {
            object button = Gunpowder.currentSimulation["button"];
            // True only for the button the simulation names; a move or key simulation makes every
            // button false.
            if (RuntimeServices.EqualityOperator(button, buttonName))
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        else
        {
            object name = buttonName;
            if (!(buttonName is string))
            {
                name = RuntimeServices.Coerce(name, typeof(string));
            }
            result = Input.GetButton((string)(name));
        }
        return result;
    }
    
    [DuckTyped()]
    public virtual object GetKey(object keyName)
    {
        object result;
        if (Gunpowder.currentSimulation.Count != 0)
        {
            object key = Gunpowder.currentSimulation["key"];
            // Returns the boxed result of comparing keyName with the simulated key.
            result = RuntimeServices.EqualityOperator(key, keyName);
        }
        else
        {
            // The real lookup is invoked dynamically, so the GetKey overload is chosen from
            // keyName's runtime type.
            result = RuntimeServices.Invoke(typeof(Input), "GetKey", new object[]{keyName});
        }
        return result;
    }
    
    public virtual void Main()
    {
    }
}
