/*
 * Queues simulated input steps that Gunpowder plays after the current spec has run. Each method
 * pushes a hash holding the wait in milliseconds, the callback to invoke afterwards and, except
 * for waits, one input key: direction, button or key. runSimulations plays the hashes in push
 * order, and Wrapper reads the input key during each wait.
 */
using Boo.Lang;
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Simulate
{
    public Simulate()
    {
    }
    
    public virtual void move(object direction, object milliseconds, object callback)
    {
        Boo.Lang.Hash simulation = new Boo.Lang.Hash();
        // These key names must match the ones read by runSimulations and by the Wrapper methods.
        simulation.Add("milliseconds", milliseconds);
        simulation.Add("direction", direction);
        simulation.Add("callback", callback);
        Gunpowder.simulationsToRun.Push((object)simulation);
    }
    
    public virtual void buttonPress(object button, object milliseconds, object callback)
    {
        Boo.Lang.Hash simulation = new Boo.Lang.Hash();
        simulation.Add("milliseconds", milliseconds);
        simulation.Add("button", button);
        simulation.Add("callback", callback);
        Gunpowder.simulationsToRun.Push((object)simulation);
    }
    
    public virtual void keyPress(object key, object milliseconds, object callback)
    {
        Boo.Lang.Hash simulation = new Boo.Lang.Hash();
        simulation.Add("milliseconds", milliseconds);
        simulation.Add("key", key);
        simulation.Add("callback", callback);
        Gunpowder.simulationsToRun.Push((object)simulation);
    }
    
    public virtual void waits(object milliseconds, object callback)
    {
        Boo.Lang.Hash simulation = new Boo.Lang.Hash();
        simulation.Add("milliseconds", milliseconds);
        simulation.Add("callback", callback);
        Gunpowder.simulationsToRun.Push((object)simulation);
    }
    
    public virtual void Main()
    {
    }
}
