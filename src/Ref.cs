/*
 * Wraps a getter and setter pair so a value stored elsewhere can be read and written through Val;
 * ToString and GetHashCode read the current value on every call.
 */
using System;

public class Ref<T>
{
    private Func<T> getter;
    private Action<T> setter;

    public Ref(Func<T> getter, Action<T> setter)
    {
        this.getter = getter;
        this.setter = setter;
    }

    public T Val
    {
        get { return getter(); }
        set { setter(value); }
    }

    public override string ToString()
    {
        return Val.ToString();
    }

    public override int GetHashCode()
    {
        return Val.GetHashCode();
    }
}
