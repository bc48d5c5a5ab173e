using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Gunpowder's statics persist across scene loads, as in Unity: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Suite : Gunpowder
{
    public static Action<Suite> specs;

    public override void run()
    {
        loadScene("Test");
        specs(this);
    }
}

public class GunpowderTests
{
    static Action Do(Action body) => body;

    // Loads a scene holding a "Player" and the suite, as the example loads Specs, with Gunpowder's
    // statics afresh; gives back what Debug.Log and Debug.LogError wrote.
    static (string log, string errors) Run(Action<Suite> specs)
    {
        foreach (FieldInfo field in typeof(Gunpowder).GetFields(BindingFlags.Public | BindingFlags.Static))
            field.SetValue(null, field.FieldType == typeof(object) ? null : Activator.CreateInstance(field.FieldType));
        Time.time = 0;
        Suite.specs = specs;
        Application.scenes["Test"] = () => { new GameObject("Player"); new GameObject("Specs", new Suite()); };
        StringWriter log = new StringWriter(), errors = new StringWriter();
        Console.SetOut(log);
        Console.SetError(errors);
        Application.LoadLevel("Test");
        Input.axes.Clear();
        Input.buttons.Clear();
        Input.keys.Clear();
        return (log.ToString(), errors.ToString());
    }

    static string[] Lines(string text) => text.Split('\n', StringSplitOptions.RemoveEmptyEntries);

    [Fact]
    public void RunsEachSpecOnceAndLogsTheSummary()
    {
        var (log, errors) = Run(s => s.describe("Player", Do(() =>
        {
            s.it("spawns", Do(() => Debug.Log("spawns")));
            s.describe("Weapon", Do(() =>
            {
                s.it("aims", Do(() => s.waits(250, Do(() => Debug.Log("aims")))));
                s.it("fires", Do(() => Debug.Log("fires")));
            }));
        })));
        Assert.Equal(new[] { "Running Gunpowder specs...", "spawns", "aims", "fires", "PASS: 3 specs, 0 failures, 0 pending, 0.25 secs." }, Lines(log));
        Assert.Equal("", errors);
    }
}
