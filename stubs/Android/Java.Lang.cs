// Stands in for Java.Lang / Java.Util / Android.Runtime (Xamarin's Java bridge types) on the plain device.
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    /// <summary>Base of every stand-in Java object; there is no Java side, so the handle is only a number.</summary>
    public class Object : IDisposable
    {
        static long nextHandle;
        public Object() { Handle = new IntPtr(System.Threading.Interlocked.Increment(ref nextHandle)); }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { Handle = handle; }
        public IntPtr Handle { get; protected set; }
        public Class Class => new Class(GetType());
        public bool IsDisposed { get; private set; }
        public void Dispose() { Dispose(true); IsDisposed = true; }
        protected virtual void Dispose(bool disposing) { }
        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(long value) => new Long(value);
        public static implicit operator Object(bool value) => new Boolean(value);
        public static implicit operator Object(double value) => new Double(value);
        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator int(Object value) => value is Integer i ? i.IntValue : value is Long l ? checked((int)l.LongValue) : throw new InvalidCastException();
        public static explicit operator long(Object value) => value is Long l ? l.LongValue : value is Integer i ? i.IntValue : throw new InvalidCastException();
        public static explicit operator bool(Object value) => value is Boolean b ? b.BooleanValue : throw new InvalidCastException();
        public static explicit operator double(Object value) => value is Double d ? d.DoubleValue : throw new InvalidCastException();
    }

    public interface ICharSequence : IEnumerable<char>
    {
        int Length();
        char CharAt(int index);
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;
        public String(string value) { this.value = value ?? ""; }
        public int Length() => value.Length;
        public char CharAt(int index) => value[index];
        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => value.GetEnumerator();
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is String s && s.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }

    public sealed class Integer : Object
    {
        public Integer(int value) { IntValue = value; }
        public int IntValue { get; }
        public override string ToString() => IntValue.ToString();
        public override bool Equals(object obj) => obj is Integer i && i.IntValue == IntValue;
        public override int GetHashCode() => IntValue;
    }
    /// <summary>
    /// Long, Boolean and Double keep reference equality here, so two Long objects holding 5 are not
    /// Equal, unlike Java, where equals compares the wrapped values.
    /// </summary>
    public sealed class Long : Object
    {
        public Long(long value) { LongValue = value; }
        public long LongValue { get; }
        public override string ToString() => LongValue.ToString();
    }
    public sealed class Boolean : Object
    {
        public Boolean(bool value) { BooleanValue = value; }
        public bool BooleanValue { get; }
        public override string ToString() => BooleanValue ? "true" : "false";
    }
    public sealed class Double : Object
    {
        public Double(double value) { DoubleValue = value; }
        public double DoubleValue { get; }
        public override string ToString() => DoubleValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
    public sealed class Void : Object { }

    public interface IRunnable { void Run(); }

    public class Runnable : Object, IRunnable
    {
        readonly Action action;
        public Runnable(Action action) { this.action = action; }
        public virtual void Run() => action?.Invoke();
    }

    /// <summary>Java's reflection handle; fields are the .NET fields of the wrapped type.</summary>
    public sealed class Class : Object
    {
        public Class(Type type) { Type = type; }
        public Type Type { get; }
        public string Name => Type.FullName;
        public string SimpleName => Type.Name;
        /// <summary>Java-style name: the namespace in lower case, then the class name (Android.Hardware.Camera → android.hardware.Camera).</summary>
        public string CanonicalName => (Type.Namespace == null ? "" : Type.Namespace.ToLowerInvariant() + ".") + Type.Name;
        public Java.Lang.Reflect.Field[] GetDeclaredFields()
        {
            var fields = Type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            return Array.ConvertAll(fields, f => new Java.Lang.Reflect.Field(f));
        }
        public static Class FromType(Type type) => new Class(type);
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
        public void PrintStackTrace() => Console.Error.WriteLine(ToString());
    }
    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception inner) : base(message, inner) { }
    }
    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }
    public class Error : Throwable
    {
        public Error() { }
        public Error(string message) : base(message) { }
    }
    public class OutOfMemoryError : Error
    {
        public OutOfMemoryError() { }
        public OutOfMemoryError(string message) : base(message) { }
    }
    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }
    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Field : Java.Lang.Object
    {
        readonly System.Reflection.FieldInfo info;
        public Field(System.Reflection.FieldInfo info) { this.info = info; }
        public string Name => info.Name;
        public Class Type => new Class(info.FieldType);
        /// <summary>
        /// Accessible is only stored: Get and Set reach private fields whether or not it is set,
        /// unlike Java, which throws IllegalAccessException for an inaccessible field until it is
        /// made accessible.
        /// </summary>
        public bool Accessible { get; set; }
        public Java.Lang.Object Get(Java.Lang.Object obj) => Wrap(info.GetValue(info.IsStatic ? null : obj));
        /// <summary>
        /// Convert.ToInt32 also accepts long, double or numeric string fields, throwing
        /// OverflowException when out of range, unlike Java getInt, which throws
        /// IllegalArgumentException for a long or double field.
        /// </summary>
        public int GetInt(Java.Lang.Object obj) => Convert.ToInt32(info.GetValue(info.IsStatic ? null : obj));
        /// <summary>
        /// The Java wrapper is passed as is, so setting an int field from a Java.Lang.Integer
        /// throws ArgumentException here, unlike Java, which unboxes it.
        /// </summary>
        public void Set(Java.Lang.Object obj, Java.Lang.Object value) => info.SetValue(info.IsStatic ? null : obj, value);
        /// <summary>
        /// A double, float or char field comes back as a Java.Lang.String of its current-culture
        /// ToString, not as Double or Character as Java returns.
        /// </summary>
        static Java.Lang.Object Wrap(object value) => value switch
        {
            null => null,
            Java.Lang.Object o => o,
            string s => new Java.Lang.String(s),
            int i => new Java.Lang.Integer(i),
            long l => new Java.Lang.Long(l),
            bool b => new Java.Lang.Boolean(b),
            _ => new Java.Lang.String(value.ToString()),
        };
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language) { Language = language ?? ""; }
        public Locale(string language, string country) { Language = language ?? ""; Country = country ?? ""; }
        public string Language { get; }
        public string Country { get; } = "";
        /// <summary>
        /// The default starts fixed at it_IT rather than following the device's settings as Java
        /// does.
        /// </summary>
        public static Locale Default { get; set; } = new Locale("it", "IT");
        public static Locale Italy => new Locale("it", "IT");
        public static Locale English => new Locale("en");
        public override string ToString() => Country.Length == 0 ? Language : Language + "_" + Country;
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
        public bool Conditional { get; set; }
    }

    public interface IJavaObject : IDisposable { IntPtr Handle { get; } }

    public static class Extensions
    {
        public static T JavaCast<T>(this Java.Lang.Object instance) where T : class => instance as T;
    }
}
