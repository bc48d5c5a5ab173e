using Boo.Lang;
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Gunpowder : MonoBehaviour
{
    [NonSerialized]
    public static object currentSpecContext;
    
    [NonSerialized]
    public static int specCount;
    
    [NonSerialized]
    public static Boo.Lang.Hash currentSimulation = new Boo.Lang.Hash();
    
    [NonSerialized]
    public static int failCount;
    
    [NonSerialized]
    public static int pendingCount;
    
    [NonSerialized]
    public static bool failedExpectation;
    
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
        ((UnityScript.Lang.Array)beforesToRun).Push(func);
    }
    
    public virtual void afterEach(object func)
    {
        ((UnityScript.Lang.Array)aftersToRun).Push(func);
    }
    
    public virtual void context(object name, object func)
    {
        describe(name, func);
    }
    
    public virtual void describe(object name, object func)
    {
        ((UnityScript.Lang.Array)specMessageContext).Push(name);
        runTestPreparatorsAround(func);
        ((UnityScript.Lang.Array)specMessageContext).Pop();
    }
    
    public virtual Matcher expect(object actual)
    {
        return new Matcher(actual);
    }
    
    public virtual Matcher match(object actual)
    {
        var hash = new Boo.Lang.Hash();
        hash.Add("showErrors", false);
        return new Matcher(actual, (object)hash);
    }
    
    public virtual void xit(object name, object func)
    {
        it(name);
    }
    
    public virtual void it(object name)
    {
        specCount = checked (((int)(specCount)) + 1);
        pendingCount = checked (((int)(pendingCount)) + 1);
    }
    
    public virtual void it(object name, object func)
    {
        var spec = new Boo.Lang.Hash();
        spec.Add("befores", new UnityScript.Lang.Array((System.Collections.IEnumerable)beforesToRun));
        spec.Add("afters", new UnityScript.Lang.Array((System.Collections.IEnumerable)aftersToRun));
        spec.Add("spec", func);
        spec.Add("context", buildContextString(name));
        ((UnityScript.Lang.Array)specsToRun).Push((object)spec);
    }
    
    public virtual void run()
    {
        
    }

    public virtual IEnumerator Start()
    {
        if (!((bool)specsFinished))
        {
            if (((UnityScript.Lang.Array)specsToRun).length == 0)
            {
                beginSpecs();
            }
            else
            {
                runNextSpec();
                yield return this.StartCoroutine_Auto(runSimulations());
                updateSpecResults();
                resetScene();
            }
        }
        else
        {
            UnityEngine.Debug.Log((object)specResults());
        }
    }
    
    public virtual System.Collections.IEnumerator runSimulations()
    {
        while (((UnityScript.Lang.Array)simulationsToRun).length != 0)
        {
            object simulation = ((UnityScript.Lang.Array)simulationsToRun).Shift();
            if (!(simulation is Boo.Lang.Hash))
            {
                simulation = RuntimeServices.Coerce(simulation, typeof(Boo.Lang.Hash));
            }
            currentSimulation = ((Boo.Lang.Hash)(simulation));
            yield return new UnityEngine.WaitForSeconds((float)RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Division", ((System.Collections.Hashtable)(currentSimulation))["milliseconds"], 1000f)));
            RuntimeServices.InvokeCallable(((System.Collections.Hashtable)(currentSimulation))["callback"], new object[]{});
            currentSimulation = new Boo.Lang.Hash();
        }
    }
    
    public virtual void resetScene()
    {
        UnityRuntimeServices.Invoke(typeof(UnityEngine.Application), "LoadLevel", new object[]{sceneName}, typeof(UnityEngine.MonoBehaviour));
    }
    
    public virtual void beginSpecs()
    {
        UnityEngine.Debug.Log((object)"Running Gunpowder specs...");
        run();
        specCount = checked (((int)(specCount)) + ((UnityScript.Lang.Array)specsToRun).length);
        if (((UnityScript.Lang.Array)specsToRun).length == 0)
        {
            specsFinished = true;
        }
        this.StartCoroutine_Auto(Start());
    }
    
    public virtual void runNextSpec()
    {
        object spec = ((UnityScript.Lang.Array)specsToRun).Shift();
        if (((UnityScript.Lang.Array)specsToRun).length == 0)
        {
            specsFinished = true;
        }

        IEnumerator befores = UnityRuntimeServices.GetEnumerator(RuntimeServices.GetSlice(spec, string.Empty, new object[]{"befores"}));
        object before;
        while (befores.MoveNext())
        {
            before = befores.Current;
            RuntimeServices.InvokeCallable(before, new object[]{});
            UnityRuntimeServices.Update(befores, before);
        }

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
        while (((UnityScript.Lang.Array)failedExpectations).length != 0)
        {
            object message = ((UnityScript.Lang.Array)failedExpectations).Pop();
            UnityEngine.Debug.LogError((object)message);
        }

        if (((bool)failedExpectation))
        {
            failCount = checked (((int)(failCount)) + 1);
            failedExpectation = false;
        }
    }
    
    [DuckTyped()]
    public virtual object buildContextString(object name)
    {
        string context = string.Empty;
        for (int i = 0; i < ((UnityScript.Lang.Array)specMessageContext).length; i = checked (i + 1))
        {
            object next = RuntimeServices.InvokeBinaryOperator("op_Addition", (object)((string)(context)), RuntimeServices.InvokeBinaryOperator("op_Addition", (object)((object)(((UnityScript.Lang.Array)specMessageContext)[i])), (object)" > "));
            if (!(next is string))
            {
                next = RuntimeServices.Coerce(next, typeof(string));
            }
            context = ((string)(next));
        }

        return RuntimeServices.InvokeBinaryOperator("op_Addition", (object)((string)(context)), (object)((object)(name)));
    }
    
    public virtual void runTestPreparatorsAround(object func)
    {
        int beforeCount = ((UnityScript.Lang.Array)beforesToRun).length;
        int afterCount = ((UnityScript.Lang.Array)aftersToRun).length;
        RuntimeServices.InvokeCallable(func, new object[]{});
        int newBeforeCount = ((UnityScript.Lang.Array)beforesToRun).length;
        int newAfterCount = ((UnityScript.Lang.Array)aftersToRun).length;
        object index = null;
        for (index = 0; RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", index, (object)checked (newBeforeCount - beforeCount))); index = RuntimeServices.InvokeBinaryOperator("op_Addition", index, (object)1))
        {
            ((UnityScript.Lang.Array)beforesToRun).Pop();
        }

        index = 0;
        for (; RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", index, (object)checked (newAfterCount - afterCount))); index = RuntimeServices.InvokeBinaryOperator("op_Addition", index, (object)1))
        {
            ((UnityScript.Lang.Array)aftersToRun).Pop();
        }
    }
    
    public virtual string specResults()
    {
        string result;
        if (((int)(failCount)) > 0)
        {
            result = "FAIL: ";
        }
        else
        {
            result = "PASS: ";
        }
        
        return Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(result, (object)(specCount)), " specs, "), (object)(failCount)), " failures, "), (object)(pendingCount)), " pending, "), (object)(UnityEngine.Time.time)), " secs.");
    }
    
    public virtual void Main()
    {
    }
}
