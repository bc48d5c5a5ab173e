// Replacement of the UnityScript runtime (UnityScript.Lang): only the members that Gunpowder calls.
using System;
using System.Collections;
using System.Reflection;
using Boo.Lang.Runtime;

namespace UnityScript.Lang
{
    public class Array : ArrayList
    {
        public Array() { }

        public Array(IEnumerable items)
        {
            foreach (object item in items) Add(item);
        }

        public int length => Count;

        public void Push(object value) => Add(value);

        public object Pop() => Take(Count - 1);

        public object Shift() => Take(0);

        object Take(int index)
        {
            object value = this[index];
            RemoveAt(index);
            return value;
        }
    }

    public static class UnityRuntimeServices
    {
        public static IEnumerator GetEnumerator(object value) => ((IEnumerable)value).GetEnumerator();

        // Writes back a value-type loop variable that a for-in body changed; Array holds its items boxed,
        // so the item already is what the body saw.
        public static void Update(IEnumerator enumerator, object newValue) { }

        public static object Invoke(object target, string name, object[] args, Type scriptBaseType) =>
            RuntimeServices.Invoke(target, name, args);

        // Reads a property or a field.
        public static object GetProperty(object target, string name) =>
            target.GetType().InvokeMember(name, BindingFlags.GetProperty | BindingFlags.GetField | RuntimeServices.Members, null, target, null);

        public static Type GetTypeOf(object value) => value?.GetType();

        // Stores a changed value type (a struct read out of a member) back into the member.
        public static void PropagateValueTypeChanges(ValueTypeChange[] changes)
        {
            foreach (ValueTypeChange change in changes)
                if (change.value is ValueType) RuntimeServices.SetProperty(change.target, change.member, change.value);
        }

        public class ValueTypeChange
        {
            public object target, value;
            public string member;
        }

        public class MemberValueTypeChange : ValueTypeChange
        {
            public MemberValueTypeChange(object target, string member, object value)
            {
                this.target = target;
                this.member = member;
                this.value = value;
            }
        }
    }
}
