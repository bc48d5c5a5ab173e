// Replacement of the Boo runtime (Boo.Lang, Boo.Lang.Runtime): only the members that Gunpowder's
// compiled UnityScript calls, with C#'s dynamic doing the operator work.
using System;
using System.Collections;
using System.Reflection;

namespace Boo.Lang
{
    public class Hash : Hashtable { }

    public class DuckTypedAttribute : Attribute { }
}

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        internal const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

        public static object Coerce(object value, Type toType)
        {
            if (value == null || toType.IsInstanceOfType(value)) return value;
            return toType == typeof(string) ? value.ToString() : Convert.ChangeType(value, toType);
        }

        public static bool EqualityOperator(object lhs, object rhs)
        {
            if (lhs == null || rhs == null) return lhs == rhs;
            if (IsNumber(lhs) && IsNumber(rhs)) return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
            return lhs.Equals(rhs);
        }

        static bool IsNumber(object value)
        {
            TypeCode code = Type.GetTypeCode(value.GetType());
            return code >= TypeCode.SByte && code <= TypeCode.Decimal;
        }

        // An empty name reads the default indexer (hash["key"]).
        public static object GetSlice(object target, string name, object[] args) =>
            target.GetType().InvokeMember(name, BindingFlags.GetProperty | Members, null, target, args);

        public static object InvokeCallable(object target, object[] args) => ((Delegate)target).DynamicInvoke(args);

        public static object InvokeBinaryOperator(string operatorName, object lhs, object rhs)
        {
            dynamic a = lhs, b = rhs;
            // Only addition, division and three comparisons are handled here, and any other
            // operator name throws NotSupportedException, whereas Boo's runtime resolves the other
            // binary operators as well.
            return operatorName switch
            {
                "op_Addition" => lhs is string || rhs is string ? string.Concat(lhs, rhs) : a + b,
                "op_Division" => a / b,
                "op_LessThan" => a < b,
                "op_LessThanOrEqual" => a <= b,
                "op_GreaterThan" => a > b,
                _ => throw new NotSupportedException(operatorName)
            };
        }

        public static bool ToBool(object value) => Convert.ToBoolean(value);

        public static float UnboxSingle(object value) => Convert.ToSingle(value);

        public static void SetProperty(object target, string name, object value) =>
            target.GetType().InvokeMember(name, BindingFlags.SetProperty | BindingFlags.SetField | Members, null, target, new[] { value });

        // Given a Type, calls its static method.
        public static object Invoke(object target, string name, object[] args) =>
            (target as Type ?? target.GetType()).InvokeMember(name, BindingFlags.InvokeMethod | Members, null, target is Type ? null : target, args);

        public static string op_Addition(string lhs, object rhs) => lhs + rhs;
    }
}
