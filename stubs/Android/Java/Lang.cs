// Stand-in for Java.Lang (Mono.Android): the peer base class Object, boxed values, strings,
// char sequences and the Java exceptions the app catches.
using System;
using System.Threading;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>
    /// Base of every Android object. Handle is non-zero until Dispose, as with a live Java peer.
    /// </summary>
    public class Object : IJavaObject, IDisposable
    {
        private static long _nextHandle;
        private IntPtr _handle = new IntPtr(Interlocked.Increment(ref _nextHandle));

        public Object()
        {
        }

        /// <summary>
        /// Both arguments are ignored and the object still takes a new counter handle, unlike
        /// Mono.Android, where this constructor wraps the given JNI reference.
        /// </summary>
        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        public IntPtr Handle => _handle;

        public void Dispose()
        {
            Dispose(true);
            _handle = IntPtr.Zero;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>Wraps a .NET array as one object; ToArray gives it back.</summary>
        public static Object FromArray<T>(T[] value) => value == null ? null : new Value(value);

        /// <summary>
        /// Works only on an object made by FromArray or one of the implicit conversions, because
        /// any other peer fails the cast to Value; Mono.Android converts a real Java array instead.
        /// </summary>
        public T[] ToArray<T>() => (T[])((Value)this).Boxed;

        public static implicit operator Object(int value) => new Value(value);
        public static implicit operator Object(long value) => new Value(value);
        public static implicit operator Object(bool value) => new Value(value);
        public static implicit operator Object(double value) => new Value(value);
        public static implicit operator Object(float value) => new Value(value);
        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static explicit operator int(Object value) => Convert.ToInt32(((Value)value).Boxed);
        public static explicit operator long(Object value) => Convert.ToInt64(((Value)value).Boxed);
        public static explicit operator bool(Object value) => (bool)((Value)value).Boxed;
        public static explicit operator double(Object value) => Convert.ToDouble(((Value)value).Boxed);
        public static explicit operator float(Object value) => Convert.ToSingle(((Value)value).Boxed);
        public static explicit operator string(Object value) => value?.ToString();

        /// <summary>A boxed number, flag or array, as Java's Integer, Boolean, ... are.</summary>
        internal sealed class Value : Object
        {
            public readonly object Boxed;

            public Value(object boxed)
            {
                Boxed = boxed;
            }

            public override string ToString() => Boxed is bool b ? (b ? "true" : "false") : Convert.ToString(Boxed, System.Globalization.CultureInfo.InvariantCulture);

            public override bool Equals(object obj) => obj is Value other && Equals(Boxed, other.Boxed);

            public override int GetHashCode() => Boxed?.GetHashCode() ?? 0;
        }
    }

    public interface ICharSequence : IJavaObject, IDisposable, System.Collections.Generic.IEnumerable<char>
    {
        int Length();
        ICharSequence SubSequenceFormatted(int start, int end);
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string value)
        {
            _value = value ?? string.Empty;
        }

        public int Length() => _value.Length;

        public ICharSequence SubSequenceFormatted(int start, int end) => new String(_value.Substring(start, end - start));

        public override string ToString() => _value;

        public override bool Equals(object obj) => obj is String other && other._value == _value;

        public override int GetHashCode() => _value.GetHashCode();

        public System.Collections.Generic.IEnumerator<char> GetEnumerator() => _value.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        public Throwable(string message, System.Exception inner) : base(message, inner)
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }

        public Exception(string message, System.Exception inner) : base(message, inner)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException()
        {
        }

        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException()
        {
        }

        public IllegalArgumentException(string message) : base(message)
        {
        }
    }
}

namespace Java.Interop
{
    public static class JavaObjectExtensions
    {
        /// <summary>Casts a peer to another of its types; null stays null.</summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            // A plain .NET cast that throws InvalidCastException unless the object already is a
            // TResult, unlike Mono.Android, which asks the Java side and can return a new wrapper
            // of an interface the managed object does not implement.
            return instance == null ? null : (TResult)instance;
        }
    }
}
