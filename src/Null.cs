/*
 * Empty class whose instances Matcher uses to mark a null actual value.
 */
using Boo.Lang;
using System;
using UnityScript.Lang;

[Serializable]
public class Null
{
    public Null()
    {
    }
    
    public virtual void Main()
    {
    }
}
