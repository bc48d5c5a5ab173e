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

    [Fact]
    public void ReportsFailuresWithTheirContextAndCountsFailedSpecs()
    {
        var (log, errors) = Run(s => s.describe("Player", Do(() =>
        {
            s.context("when hit", Do(() => s.it("falls", Do(() => s.expect(1).toEqual(2)))));
            s.it("moves", Do(() => s.move("forward", 500, Do(() => s.expect(Gunpowder.Input.GetAxis("Horizontal")).toEqual(5)))));
        })));
        Assert.Equal(new[] { "Player > when hit > falls > expected 1 to equal 2", "Player > moves > expected 0 to equal 5" }, Lines(errors));
        Assert.EndsWith("FAIL: 2 specs, 2 failures, 0 pending, 0.5 secs.\n", log);
    }

    [Fact]
    public void CountsPendingSpecsWithoutRunningThem()
    {
        var (log, errors) = Run(s => s.describe("Player", Do(() =>
        {
            s.xit("jumps", Do(() => s.expect(1).toEqual(2)));
            s.it("flies");
        })));
        Assert.Equal(new[] { "Running Gunpowder specs...", "PASS: 2 specs, 0 failures, 2 pending, 0 secs." }, Lines(log));
        Assert.Equal("", errors);
    }
}
