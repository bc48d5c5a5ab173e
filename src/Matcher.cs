/*
 * Holds one actual value, checks it against expectations and records failures in Gunpowder's
 * static result fields. expect and match build a Matcher, and each check returns the same
 * instance, so checks can be chained and not() negates every later check in the chain. A failure
 * sets _failed and, unless showErrors is false, marks the current spec as failed and queues a
 * message prefixed with the spec's context. Wrapping another Matcher copies its _failed flag,
 * which toPass and toFail then test.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Matcher
{
    public Matcher(object actual, object options)
    {
        initialize(actual, options);
    }
    
    public Matcher(object actual)
    {
        initialize(actual, new Boo.Lang.Hash());
    }
    
    /// <summary>
    /// Holds a Null instance when the actual value was null, and is left unset when the Matcher
    /// wraps another Matcher.
    /// </summary>
    public object _actual;
    
    public object _negate;
    
    public object _failed;
    
    public object _showErrors;
    
    public virtual void initialize(object actual, object options)
    {
        _negate = false;
        _failed = false;
        _showErrors = true;
        // Only a non-null showErrors option replaces the default of true.
        if (!RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(options, string.Empty, new object[]{"showErrors"}), null))
        {
            _showErrors = RuntimeServices.GetSlice(options, string.Empty, new object[]{"showErrors"});
        }

        if (RuntimeServices.EqualityOperator(actual, null))
        {
            // A Null instance marks a missing value, and toExist checks for it by type.
            _actual = new Null();
        }
        else
        {
            Type type = actual.GetType();
            if (RuntimeServices.EqualityOperator(type, typeof(Selector)))
            {
                // A Selector is unwrapped to the game object it found, which is null when nothing
                // was found.
                _actual = UnityRuntimeServices.Invoke(actual, "gameObject", new object[0], typeof(MonoBehaviour));
            }
            else if (RuntimeServices.EqualityOperator(type, typeof(Matcher)))
            {
                // Only the failed flag is taken from a wrapped Matcher; _actual stays null.
                _failed = UnityRuntimeServices.GetProperty(actual, "_failed");
            }
            else
            {
                _actual = actual;
            }
        }
    }
    
    public virtual void failed(object message)
    {
        // With showErrors off, the failure is recorded only on this Matcher and not in the spec
        // results.
        if (RuntimeServices.ToBool(_showErrors))
        {
            Gunpowder.failedExpectation = true;
            Gunpowder.failedExpectations.Push(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", Gunpowder.currentSpecContext, " > "), message));
        }

        _failed = true;
    }
    
    public virtual Matcher toExist()
    {
        // A value counts as missing when it is null or a Null instance.
        bool found = !RuntimeServices.EqualityOperator(_actual, null);
        if (found)
        {
            found = !RuntimeServices.EqualityOperator(UnityRuntimeServices.GetTypeOf(_actual), typeof(Null));
        }
        
        bool exists = found;
        if (RuntimeServices.ToBool(_negate))
        {
            if (exists)
            {
                failed(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "expected ", _actual), " not to exist"));
            }
        }
        else if (!exists)
        {
            failed(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "expected ", _actual), " to exist"));
        }

        return this;
    }
    
    public virtual Matcher toBeTruthy()
    {
        if (RuntimeServices.ToBool(_negate))
        {
            // The test is equality with true, not ToBool, so the plain check passes only for a
            // value equal to true.
            if (RuntimeServices.EqualityOperator(_actual, true))
            {
                failed(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "expected ", _actual), " not to be truthy"));
            }
        }
        else if (!RuntimeServices.EqualityOperator(_actual, true))
        {
            failed(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "expected ", _actual), " to be truthy"));
        }
        
        return this;
    }
    
    public virtual Matcher toBeFalsy()
    {
        if (RuntimeServices.ToBool(_negate))
        {
            // Mirrors toBeTruthy, testing equality with false.
            if (RuntimeServices.EqualityOperator(_actual, false))
            {
                failed(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "expected ", _actual), " not to be falsy"));
            }
        }
        else if (!RuntimeServices.EqualityOperator(_actual, false))
        {
            failed(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "expected ", _actual), " to be falsy"));
        }
        
        return this;
    }
    
    public virtual Matcher toEqual(object expected)
    {
        if (RuntimeServices.ToBool(_negate))
        {
            if (RuntimeServices.EqualityOperator(_actual, expected))
            {
                failed(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "expected ", _actual), " not to equal "), expected));
            }
        }
        else if (!RuntimeServices.EqualityOperator(_actual, expected))
        {
            failed(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "expected ", _actual), " to equal "), expected));
        }
        
        return this;
    }
    
    public virtual Matcher toHavePosition(object expectedX, object expectedY, object expectedZ)
    {
        // A tolerance of 0 requires the position to match exactly.
        return toHavePosition(expectedX, expectedY, expectedZ, 0f);
    }
    
    public virtual Matcher toHavePosition(object expectedX, object expectedY, object expectedZ, object within)
    {
        // Position is read from _actual.transform and unboxed to a Vector3 to measure the
        // distance.
        var position = UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(_actual, "transform"), "position");
        Vector3 expected = new Vector3(RuntimeServices.UnboxSingle(expectedX), RuntimeServices.UnboxSingle(expectedY), RuntimeServices.UnboxSingle(expectedZ));
        if (RuntimeServices.ToBool(_negate))
        {
            // The tolerance is inclusive: e.g. expected (0,0,0), actual (0,0,0.05) and within 0.1
            // give a distance of 0.05, which passes the plain check and fails the negated one.
            if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThanOrEqual", Vector3.Distance((Vector3)position, expected), within)))
            {
                failed(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "expected ", UnityRuntimeServices.GetProperty(_actual, "name")), " not to have position "), expected), " but got "), position));
            }
        }
        else if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", Vector3.Distance((Vector3)position, expected), within)))
        {
            failed(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "expected ", UnityRuntimeServices.GetProperty(_actual, "name")), " to have position "), expected), " but got "), position));
        }
        
        return this;
    }
    
    public virtual Matcher toBeVisible()
    {
        if (RuntimeServices.ToBool(_negate))
        {
            // Visibility is taken from _actual's renderer.enabled, and toBeHidden reads the same
            // flag inverted.
            if (RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(_actual, "renderer"), "enabled")))
            {
                failed(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "expected ", UnityRuntimeServices.GetProperty(_actual, "name")), " not to be visible"));
            }
        }
        else if (!RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(_actual, "renderer"), "enabled")))
        {
            failed(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "expected ", UnityRuntimeServices.GetProperty(_actual, "name")), " to be visible"));
        }
        
        return this;
    }
    
    public virtual Matcher toBeHidden()
    {
        if (RuntimeServices.ToBool(_negate))
        {
            if (!RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(_actual, "renderer"), "enabled")))
            {
                failed(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "expected ", UnityRuntimeServices.GetProperty(_actual, "name")), " not to be hidden"));
            }
        }
        else if (RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(_actual, "renderer"), "enabled")))
        {
            failed(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "expected ", UnityRuntimeServices.GetProperty(_actual, "name")), " to be hidden"));
        }
        
        return this;
    }
    
    public virtual Matcher not()
    {
        // The flag stays set for every later check on this instance, because each check returns
        // this.
        _negate = true;
        return this;
    }
    
    public virtual void toPass()
    {
        // _negate is not consulted here; only _failed is tested, usually copied from a Matcher
        // built by match().
        if (RuntimeServices.ToBool(_failed))
        {
            failed("expected to pass but failed");
        }
    }
    
    public virtual void toFail()
    {
        if (!RuntimeServices.ToBool(_failed))
        {
            failed("expected to fail but passed");
        }
    }
    
    public virtual void Main()
    {
    }
}
