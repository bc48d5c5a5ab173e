/*
 * Runs behaviour-style specs inside a Unity scene, one spec per scene load. Spec code calls
 * describe or context, beforeEach, afterEach and it to register spec hashes in specsToRun. Each
 * hash holds a snapshot of the active befores and afters, the spec callable and a context string.
 * Start runs one spec, plays its queued input simulations as a coroutine, logs and counts failed
 * expectations, then reloads sceneName so the next Start takes the next spec. Run state lives in
 * static fields, which keep their values across the reload, and Matcher, Simulate and Wrapper read
 * and write those fields directly.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Gunpowder : MonoBehaviour
{
    /// <summary>
    /// Context string of the spec being run; Matcher.failed puts it in front of each failure
    /// message.
    /// </summary>
    [NonSerialized]
    public static object currentSpecContext;
    
    /// <summary>
    /// Total of registered specs plus pending ones, raised in beginSpecs and in it(name).
    /// </summary>
    [NonSerialized]
    public static int specCount;
    
    /// <summary>
    /// Simulation hash now being played, or an empty hash when none is; Wrapper uses real input
    /// only while it is empty.
    /// </summary>
    [NonSerialized]
    public static Boo.Lang.Hash currentSimulation = new Boo.Lang.Hash();
    
    [NonSerialized]
    public static int failCount;
    
    [NonSerialized]
    public static int pendingCount;
    
    /// <summary>
    /// Set by Matcher.failed during a spec and cleared by updateSpecResults, so a spec with several
    /// failures counts once.
    /// </summary>
    [NonSerialized]
    public static bool failedExpectation;
    
    /// <summary>
    /// Set when the last spec is shifted off specsToRun, or when run registers none; after that,
    /// Start only logs the summary.
    /// </summary>
    [NonSerialized]
    public static bool specsFinished;
    
    [NonSerialized]
    public static object sceneName;
    
    [NonSerialized]
    public static UnityScript.Lang.Array specsToRun = new UnityScript.Lang.Array();
    
    [NonSerialized]
    public static UnityScript.Lang.Array beforesToRun = new UnityScript.Lang.Array();
    
    [NonSerialized]
    public static UnityScript.Lang.Array aftersToRun = new UnityScript.Lang.Array();
    
    [NonSerialized]
    public static UnityScript.Lang.Array simulationsToRun = new UnityScript.Lang.Array();
    
    /// <summary>
    /// Stack of enclosing describe names; its current contents prefix each spec name registered by
    /// it.
    /// </summary>
    [NonSerialized]
    public static UnityScript.Lang.Array specMessageContext = new UnityScript.Lang.Array();
    
    [NonSerialized]
    public static UnityScript.Lang.Array failedExpectations = new UnityScript.Lang.Array();
    
    [NonSerialized]
    public static Wrapper Input = new Wrapper();

    private Simulate simulate;

    public Selector selector;
    
    public Gunpowder()
    {
        simulate = new Simulate();
        selector = new Selector();
    }
    
    public virtual Selector find(object objectName)
    {
        return selector.find(objectName);
    }
    
    public virtual void move(object direction, object milliseconds, object callback)
    {
        simulate.move(direction, milliseconds, callback);
    }
    
    public virtual void pressButton(object button, object milliseconds, object callback)
    {
        simulate.buttonPress(button, milliseconds, callback);
    }
    
    public virtual void pressKey(object key, object milliseconds, object callback)
    {
        simulate.keyPress(key, milliseconds, callback);
    }

    public virtual void waits(object milliseconds, object callback)
    {
        simulate.waits(milliseconds, callback);        
    }
    
    public virtual void loadScene(object name)
    {
        sceneName = name;
    }
    
    public virtual void beforeEach(object func)
    {
        // The hook applies to every it registered after this push, until the enclosing describe
        // pops it again.
        beforesToRun.Push(func);
    }
    
    public virtual void afterEach(object func)
    {
        aftersToRun.Push(func);
    }
    
    public virtual void context(object name, object func)
    {
        describe(name, func);
    }
    
    public virtual void describe(object name, object func)
    {
        // The name is pushed before the body and popped after it, so only it calls inside this
        // block carry it in their context string.
        specMessageContext.Push(name);
        runTestPreparatorsAround(func);
        specMessageContext.Pop();
    }
    
    public virtual Matcher expect(object actual)
    {
        return new Matcher(actual);
    }
    
    public virtual Matcher match(object actual)
    {
        var hash = new Boo.Lang.Hash();
        hash.Add("showErrors", false);
        // With showErrors false, a failure stays out of the spec results but still sets _failed,
        // so expect(match(...)).toPass() or toFail() can check it.
        return new Matcher(actual, hash);
    }
    
    public virtual void xit(object name, object func)
    {
        // The body is ignored and the spec is only counted as pending.
        it(name);
    }
    
    public virtual void it(object name)
    {
        // Pending specs are added to specCount here because they never enter specsToRun.
        specCount = checked (specCount + 1);
        pendingCount = checked (pendingCount + 1);
    }
    
    public virtual void it(object name, object func)
    {
        var spec = new Boo.Lang.Hash();
        // Copies snapshot the hooks, so this spec still runs hooks that runTestPreparatorsAround
        // pops later.
        spec.Add("befores", new UnityScript.Lang.Array((System.Collections.IEnumerable)beforesToRun));
        spec.Add("afters", new UnityScript.Lang.Array((System.Collections.IEnumerable)aftersToRun));
        spec.Add("spec", func);
        spec.Add("context", buildContextString(name));
        specsToRun.Push(spec);
    }
    
    public virtual void run()
    {
        
    }

    public virtual IEnumerator Start()
    {
        if (!specsFinished)
        {
            // An empty queue before finishing means nothing has been registered yet, so the specs
            // are registered first.
            if (specsToRun.length == 0)
            {
                beginSpecs();
            }
            else
            {
                runNextSpec();
                // The spec's queued simulations finish before results are judged, so expectations
                // made in their callbacks are counted too.
                yield return this.StartCoroutine_Auto(runSimulations());
                updateSpecResults();
                // Reloading gives the next spec a fresh scene while the static queues and counts
                // carry over.
                resetScene();
            }
        }
        else
        {
            UnityEngine.Debug.Log(specResults());
        }
    }
    
    public virtual System.Collections.IEnumerator runSimulations()
    {
        // The queue length is checked on every pass, so simulations that a callback enqueues are
        // also played, in order.
        while (simulationsToRun.length != 0)
        {
            object simulation = simulationsToRun.Shift();
            if (!(simulation is Boo.Lang.Hash))
            {
                simulation = RuntimeServices.Coerce(simulation, typeof(Boo.Lang.Hash));
            }
            currentSimulation = ((Boo.Lang.Hash)(simulation));
            // Waits milliseconds / 1000 seconds, e.g. 500 becomes 0.5 s; currentSimulation stays
            // set during the wait, so Wrapper reports the simulated input.
            yield return new UnityEngine.WaitForSeconds(RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Division", currentSimulation["milliseconds"], 1000f)));
            RuntimeServices.InvokeCallable(currentSimulation["callback"], new object[]{});
            // Cleared so that Wrapper goes back to real input between simulations.
            currentSimulation = new Boo.Lang.Hash();
        }
    }
    
    public virtual void resetScene()
    {
        UnityRuntimeServices.Invoke(typeof(UnityEngine.Application), "LoadLevel", new object[]{sceneName}, typeof(UnityEngine.MonoBehaviour));
    }
    
    public virtual void beginSpecs()
    {
        UnityEngine.Debug.Log("Running Gunpowder specs...");
        run();
        // run registers specs through it, and their number is added to any pending count already
        // in specCount.
        specCount = checked (specCount + specsToRun.length);
        if (specsToRun.length == 0)
        {
            specsFinished = true;
        }
        // Start runs again and now either runs the first spec or, when there are none, logs the
        // summary.
        this.StartCoroutine_Auto(Start());
    }
    
    public virtual void runNextSpec()
    {
        object spec = specsToRun.Shift();
        // Set on the last spec, so the Start after the next scene load logs results instead of
        // running a spec.
        if (specsToRun.length == 0)
        {
            specsFinished = true;
        }

        // Befores run in registration order, outer blocks first, then the spec itself, then the
        // afters.
        IEnumerator befores = UnityRuntimeServices.GetEnumerator(RuntimeServices.GetSlice(spec, string.Empty, new object[]{"befores"}));
        object before;
        while (befores.MoveNext())
        {
            before = befores.Current;
            RuntimeServices.InvokeCallable(before, new object[]{});
            UnityRuntimeServices.Update(befores, before);
        }

        // Set before the spec runs so Matcher.failed can prefix its messages with it.
        currentSpecContext = RuntimeServices.GetSlice(spec, string.Empty, new object[]{"context"});
        RuntimeServices.InvokeCallable(RuntimeServices.GetSlice(spec, string.Empty, new object[]{"spec"}), new object[]{});
        IEnumerator afters = UnityRuntimeServices.GetEnumerator(RuntimeServices.GetSlice(spec, string.Empty, new object[]{"afters"}));
        object after;
        while (afters.MoveNext())
        {
            after = afters.Current;
            RuntimeServices.InvokeCallable(after, new object[]{});
            UnityRuntimeServices.Update(afters, after);
        }
    }
    
    public virtual void updateSpecResults()
    {
        while (failedExpectations.length != 0)
        {
            // Pop takes from the end, so messages are logged in reverse of the order they were
            // recorded.
            object message = failedExpectations.Pop();
            UnityEngine.Debug.LogError(message);
        }

        // The spec counts as failed once, however many of its expectations failed.
        if (failedExpectation)
        {
            failCount = checked (failCount + 1);
            failedExpectation = false;
        }
    }
    
    [DuckTyped()]
    public virtual object buildContextString(object name)
    {
        string context = string.Empty;
        for (int i = 0; i < specMessageContext.length; i = checked (i + 1))
        {
            // Each enclosing name is followed by " > ", e.g. the stack ["Pizza Eater", "when
            // hungry"] and the name "eats" give "Pizza Eater > when hungry > eats".
            object next = RuntimeServices.InvokeBinaryOperator("op_Addition", context, RuntimeServices.InvokeBinaryOperator("op_Addition", specMessageContext[i], " > "));
            if (!(next is string))
            {
                next = RuntimeServices.Coerce(next, typeof(string));
            }
            context = ((string)(next));
        }

        return RuntimeServices.InvokeBinaryOperator("op_Addition", context, name);
    }
    
    public virtual void runTestPreparatorsAround(object func)
    {
        // Counting before the call lets the hooks func adds be removed afterwards, which scopes
        // them to this block; e.g. with 1 before hook present and func adding 2, the count is 3,
        // so 2 are popped and 1 remains.
        int beforeCount = beforesToRun.length;
        int afterCount = aftersToRun.length;
        RuntimeServices.InvokeCallable(func, new object[]{});
        int newBeforeCount = beforesToRun.length;
        int newAfterCount = aftersToRun.length;
        object index = null;
        for (index = 0; RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", index, (object)checked (newBeforeCount - beforeCount))); index = RuntimeServices.InvokeBinaryOperator("op_Addition", index, (object)1))
        {
            beforesToRun.Pop();
        }

        index = 0;
        for (; RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", index, (object)checked (newAfterCount - afterCount))); index = RuntimeServices.InvokeBinaryOperator("op_Addition", index, (object)1))
        {
            aftersToRun.Pop();
        }
    }
    
    public virtual string specResults()
    {
        string result;
        if (failCount > 0)
        {
            result = "FAIL: ";
        }
        else
        {
            result = "PASS: ";
        }
        
        // Gives e.g. "PASS: 4 specs, 0 failures, 1 pending, 7.2 secs.", with the seconds taken
        // from Time.time.
        return RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(result, specCount), " specs, "), failCount), " failures, "), pendingCount), " pending, "), UnityEngine.Time.time), " secs.");
    }
    
    public virtual void Main()
    {
    }
}
