/*
 * Tests the Gunpowder spec runner under xUnit by loading a stub scene whose Suite object, once
 * run, loads the "Test" scene and hands itself to the spec code that the current test supplied.
 * Run resets Gunpowder's public statics and Time.time, sends Console output to two writers, loads
 * the scene and then clears the stub's Unity input. Each test then checks the logged lines, the
 * error lines, or both, down to the summary line with its counts and seconds. The tests share
 * statics and redirect Console, so they must run one at a time.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Gunpowder's statics persist across scene loads, as in Unity: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Suite : Gunpowder
{
    /// <summary>
    /// This is static because the scene's build code creates the Suite without arguments; Run sets
    /// it before each load.
    /// </summary>
    public static Action<Suite> specs;

    public override void run()
    {
        loadScene("Test");
        specs(this);
    }
}

public class GunpowderTests
{
    /// <summary>
    /// A lambda on its own has no type, so this gives it Action before it is passed to Gunpowder.
    /// </summary>
    static Action Do(Action body) => body;

    // Loads a scene holding a "Player" and the suite, as the example loads Specs, with Gunpowder's
    // statics afresh; gives back what Debug.Log and Debug.LogError wrote.
    static (string log, string errors) Run(Action<Suite> specs)
    {
        // This clears what an earlier test left behind: fields of type object become null, and
        // every other field gets a fresh instance from its parameterless constructor.
        foreach (FieldInfo field in typeof(Gunpowder).GetFields(BindingFlags.Public | BindingFlags.Static))
            field.SetValue(null, field.FieldType == typeof(object) ? null : Activator.CreateInstance(field.FieldType));
        // The stub's coroutine runner adds each WaitForSeconds to Time.time, so starting at zero
        // lets the summary's seconds be checked exactly.
        Time.time = 0;
        Suite.specs = specs;
        // "Player" has no behaviours, so find has something to locate, and the Suite is loaded the
        // same way the example loads Specs.
        Application.scenes["Test"] = () => { new GameObject("Player"); new GameObject("Specs", new Suite()); };
        StringWriter log = new StringWriter(), errors = new StringWriter();
        // In the stub, Debug.Log writes to standard output and Debug.LogError writes to standard
        // error, so these writers capture both.
        Console.SetOut(log);
        Console.SetError(errors);
        // In the stub, the load runs every coroutine to its end, so all the specs have finished by
        // the time this returns.
        Application.LoadLevel("Test");
        // This clears input that a test set before calling Run, so it does not carry into the next
        // test.
        Input.axes.Clear();
        Input.buttons.Clear();
        Input.keys.Clear();
        return (log.ToString(), errors.ToString());
    }

    /// <summary>
    /// RemoveEmptyEntries drops the empty entry that the final newline would otherwise leave.
    /// </summary>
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
        // The 0.25 secs comes from waits(250), so it counts milliseconds.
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
        // Each failure is prefixed with its describe, context and spec names joined by " > ";
        // moving forward leaves Horizontal at 0.
        Assert.Equal(new[] { "Player > when hit > falls > expected 1 to equal 2", "Player > moves > expected 0 to equal 5" }, Lines(errors));
        Assert.EndsWith("FAIL: 2 specs, 2 failures, 0 pending, 0.5 secs.\n", log);
    }

    [Fact]
    public void CountsPendingSpecsWithoutRunningThem()
    {
        var (log, errors) = Run(s => s.describe("Player", Do(() =>
        {
            // Both an xit and an it without a body count as pending, and the xit's failing expect
            // is never run, so no error appears.
            s.xit("jumps", Do(() => s.expect(1).toEqual(2)));
            s.it("flies");
        })));
        Assert.Equal(new[] { "Running Gunpowder specs...", "PASS: 2 specs, 0 failures, 2 pending, 0 secs." }, Lines(log));
        Assert.Equal("", errors);
    }

    [Fact]
    public void RunsBeforeAndAfterEachAroundTheSpecsOfTheirDescribeOnly()
    {
        var (log, _) = Run(s =>
        {
            s.describe("Player", Do(() =>
            {
                // The expected log shows these hooks wrapping "rests" inside the nested context
                // but not "outside".
                s.beforeEach(Do(() => Debug.Log("before")));
                s.afterEach(Do(() => Debug.Log("after")));
                s.it("walks", Do(() => Debug.Log("walks")));
                s.context("when tired", Do(() => s.it("rests", Do(() => Debug.Log("rests")))));
            }));
            s.it("outside", Do(() => Debug.Log("outside")));
        });
        Assert.Equal(new[] { "Running Gunpowder specs...", "before", "walks", "after", "before", "rests", "after", "outside",
            "PASS: 3 specs, 0 failures, 0 pending, 0 secs." }, Lines(log));
    }

    [Fact]
    public void PassesValueMatchersThatHold()
    {
        var (log, errors) = Run(s => s.it("values", Do(() =>
        {
            // An int compared with a float passes.
            s.expect(1).toEqual(1.0f);
            s.expect("a").not().toEqual("b");
            s.expect(true).toBeTruthy();
            s.expect(false).toBeFalsy();
            // match gives a result without failing the spec, and toPass or toFail then check that
            // result.
            s.expect(s.match(1).toEqual(1)).toPass();
            s.expect(s.match(1).toEqual(2)).toFail();
        })));
        Assert.EndsWith("PASS: 1 specs, 0 failures, 0 pending, 0 secs.\n", log);
        Assert.Equal("", errors);
    }

    [Fact]
    public void FindsMovesAndChecksSceneObjects()
    {
        var (log, errors) = Run(s =>
        {
            s.it("moves", Do(() =>
            {
                s.expect(s.find("Player")).toExist();
                s.expect(s.find("Ghost")).not().toExist();
                s.find("Player").moveTo(1, 2, 3);
                s.expect(s.find("Player")).toHavePosition(1, 2, 3);
                // The fourth argument is a tolerance: z is 3 against 3.5, a distance of 0.5, which
                // is within 1.
                s.expect(s.find("Player")).toHavePosition(1, 2, 3.5, 1);
                s.expect(s.find("Player")).toBeVisible();
            }));
            s.it("hides", Do(() =>
            {
                // The test expects Player back at the origin here, even though the previous spec
                // moved it to (1, 2, 3).
                s.expect(s.find("Player")).toHavePosition(0, 0, 0);
                GameObject.Find("Player").renderer.enabled = false;
                s.expect(s.find("Player")).toBeHidden();
            }));
        });
        Assert.EndsWith("PASS: 2 specs, 0 failures, 0 pending, 0 secs.\n", log);
        Assert.Equal("", errors);
    }

    [Fact]
    public void SimulatesInputInOrderForItsTime()
    {
        var (log, errors) = Run(s => s.it("plays", Do(() =>
        {
            // The steps run in order, each callback when its time has passed: 0.5, then 0.5 + 0.25
            // = 0.75, then 1, then 1 + 1 = 2 seconds.
            s.move("forward", 500, Do(() => Debug.Log(Gunpowder.Input.GetAxis("Vertical") + " at " + Time.time)));
            s.pressButton("Jump", 250, Do(() => Debug.Log(Gunpowder.Input.GetButton("Jump") + " at " + Time.time)));
            s.pressKey("space", 250, Do(() => Debug.Log(Gunpowder.Input.GetKey("space") + " at " + Time.time)));
            s.waits(1000, Do(() => Debug.Log("waited at " + Time.time)));
        })));
        Assert.Equal(new[] { "Running Gunpowder specs...", "0.1 at 0.5", "True at 0.75", "True at 1", "waited at 2",
            "PASS: 1 specs, 0 failures, 0 pending, 2 secs." }, Lines(log));
        Assert.Equal("", errors);
    }

    [Fact]
    public void PassesUnityInputThroughOutsideASimulation()
    {
        // This is set before Run so it stands for Unity's real input.
        Input.axes["Vertical"] = 0.5f;
        Input.buttons.Add("Fire");
        Input.keys.Add("space");
        var (log, errors) = Run(s =>
        {
            // While Jump is simulated, the real Fire button reads false; the spec's 100 ms gives
            // the summary's 0.1 secs.
            s.it("jumps", Do(() => s.pressButton("Jump", 100, Do(() => s.expect(Gunpowder.Input.GetButton("Fire")).toBeFalsy()))));
            s.it("reads", Do(() =>
            {
                s.expect(Gunpowder.Input.GetAxis("Vertical")).toEqual(0.5f);
                s.expect(Gunpowder.Input.GetButton("Fire")).toBeTruthy();
                s.expect(Gunpowder.Input.GetButton("Jump")).toBeFalsy();
                s.expect(Gunpowder.Input.GetKey("space")).toBeTruthy();
            }));
        });
        Assert.EndsWith("PASS: 2 specs, 0 failures, 0 pending, 0.1 secs.\n", log);
        Assert.Equal("", errors);
    }

    [Fact]
    public void LogsEachMatchersMessagePlainAndNegated()
    {
        var (log, errors) = Run(s =>
        {
            s.it("shown", Do(() =>
            {
                s.expect(1).toEqual(2);
                s.expect(1).not().toEqual(1);
                s.expect(false).toBeTruthy();
                s.expect(true).not().toBeTruthy();
                s.expect(true).toBeFalsy();
                s.expect(false).not().toBeFalsy();
                // The stub GameObject has no ToString override, so this message expects the type
                // name "UnityEngine.GameObject" instead of the object's name.
                s.expect(s.find("Player")).not().toExist();
                s.expect(s.find("Player")).toBeHidden();
                s.expect(s.find("Player")).not().toBeVisible();
                s.expect(s.find("Player")).toHavePosition(1, 2, 3);
                // This fails because the distance from (0, 0, 0) to (0, 0, 1) is 1, which is
                // within the 1.5 tolerance.
                s.expect(s.find("Player")).not().toHavePosition(0, 0, 1, 1.5f);
                s.expect(s.match(1).toEqual(2)).toPass();
                s.expect(s.match(1).toEqual(1)).toFail();
            }));
            s.it("hidden", Do(() =>
            {
                GameObject.Find("Player").renderer.enabled = false;
                // The expected message has an empty value between "expected" and "to exist" for an
                // object that was not found.
                s.expect(s.find("Ghost")).toExist();
                s.expect(s.find("Player")).toBeVisible();
                s.expect(s.find("Player")).not().toBeHidden();
            }));
        });
        // For collections, Equivalent ignores order, and strict also rejects extra lines.
        Assert.Equivalent(new[] {
            "shown > expected 1 to equal 2", "shown > expected 1 not to equal 1",
            "shown > expected False to be truthy", "shown > expected True not to be truthy",
            "shown > expected True to be falsy", "shown > expected False not to be falsy",
            "shown > expected UnityEngine.GameObject not to exist",
            "shown > expected Player to be hidden", "shown > expected Player not to be visible",
            "shown > expected Player to have position (1.0, 2.0, 3.0) but got (0.0, 0.0, 0.0)",
            "shown > expected Player not to have position (0.0, 0.0, 1.0) but got (0.0, 0.0, 0.0)",
            "shown > expected to pass but failed", "shown > expected to fail but passed",
            "hidden > expected  to exist", "hidden > expected Player to be visible", "hidden > expected Player not to be hidden",
        }, Lines(errors), strict: true);
        // Sixteen expectations failed, but the failure count is 2, so it counts failed specs.
        Assert.EndsWith("FAIL: 2 specs, 2 failures, 0 pending, 0 secs.\n", log);
    }

    [Fact]
    public void SimulatesOnlyTheAxisButtonOrKeyAsked()
    {
        var (log, errors) = Run(s => s.it("steers", Do(() =>
        {
            // Each direction sets one axis to plus or minus 0.1 and leaves the other at 0; four
            // moves of 100 ms plus the two 100 ms presses give the summary's 0.6 secs.
            foreach (var (direction, vertical, horizontal) in new[] { ("forward", 0.1f, 0f), ("backward", -0.1f, 0f), ("left", 0f, -0.1f), ("right", 0f, 0.1f) })
                s.move(direction, 100, Do(() =>
                {
                    s.expect(Gunpowder.Input.GetAxis("Vertical")).toEqual(vertical);
                    s.expect(Gunpowder.Input.GetAxis("Horizontal")).toEqual(horizontal);
                }));
            s.pressButton("Jump", 100, Do(() => s.expect(Gunpowder.Input.GetButton("Fire")).toBeFalsy()));
            s.pressKey("a", 100, Do(() => s.expect(Gunpowder.Input.GetKey("b")).toBeFalsy()));
        })));
        Assert.EndsWith("PASS: 1 specs, 0 failures, 0 pending, 0.6 secs.\n", log);
        Assert.Equal("", errors);
    }
}
