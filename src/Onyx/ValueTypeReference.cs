/*
 * Wraps a single T in a class so several holders can share and change one value; it converts back
 * to T implicitly and hands equality, hashing and text to the wrapped value.
 */
using System;

using Game;

namespace Onyx
{
    public class ValueTypeReference<T>
    {
        public ValueTypeReference()
        {
            Value = default(T);
        }

        public ValueTypeReference(T value)
        {
            Value = value;
        }

        public T Value { get; set; }

        public static implicit operator T(ValueTypeReference<T> reference)
        {
            return reference.Value;
        }

        public override bool Equals(object obj)
        {
            // Accepts either another wrapper or a bare T, so a wrapper holding 5 equals both a
            // wrapper holding 5 and a boxed int 5.
            var v = obj as ValueTypeReference<T>;
            if (v != null)
            {
                return v.Value.Equals(this.Value);
            }
            else if (obj is T)
            {
                return ((T)obj).Equals(this.Value);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return this.Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
