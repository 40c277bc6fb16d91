/*
 * A pair of values, First and Second, beside the three-field Tuple (in Onyx/StringUtility.cs).
 */
using System;

[Serializable]
public class Tuple<A, B> {
    public A First;
    public B Second;

    public Tuple(A First, B Second) {
        this.First = First;
        this.Second = Second;
    }
}
