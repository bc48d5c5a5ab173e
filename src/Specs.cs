/*
 * Sample spec subclass whose run registers one empty describe block, so no specs result.
 */
using System;
using UnityEngine;

[Serializable]
public class Specs : Gunpowder
{
    public Specs() {
        
    }

    public override void run() {
        describe("Pizza Eater", new Action(() => {
        }));
    }

    public override void Main()
    {
    }
}
