/*
 * Defines the value-plus-gradient sample that noise code combines, and a component that holds
 * noise presets for the editor or other scripts to read. The struct's operators carry the
 * derivative along with the value. Sums and differences add or subtract gradients, and products
 * follow the product rule. So a chain of arithmetic on samples yields the derivative of the
 * combined result without any extra work.
 */
using UnityEngine;

public struct NoiseSample
{
    public float value;
    public Vector3 derivative;

    public static NoiseSample operator +(NoiseSample a, NoiseSample b) 
    { 
        a.value += b.value; 
        a.derivative += b.derivative; 
        return a; 
    }
    
    public static NoiseSample operator +(NoiseSample a, float b) { a.value += b; return a; }
    public static NoiseSample operator +(float a, NoiseSample b) { b.value += a; return b; }
    public static NoiseSample operator -(NoiseSample a, float b) { a.value -= b; return a; }
    /// <summary>
    /// Subtracting a sample from a constant negates the gradient, because the constant contributes
    /// no slope.
    /// </summary>
    public static NoiseSample operator -(float a, NoiseSample b) { b.value = a - b.value; b.derivative = -b.derivative; return b; }
    public static NoiseSample operator -(NoiseSample a, NoiseSample b) { a.value -= b.value; a.derivative -= b.derivative; return a; }
    /// <summary>
    /// Product rule: d(ab) = a'·b + b'·a. The derivative must be computed before value is
    /// overwritten on the next line, because it reads the original a.value.
    /// </summary>
    public static NoiseSample operator *(NoiseSample a, NoiseSample b) 
    { 
        a.derivative = a.derivative * b.value + b.derivative * a.value; 
        a.value *= b.value; 
        return a; 
    }
    /// <summary>
    /// Scaling by a constant scales value and gradient alike, e.g. (2, (1,0,0)) * 3 gives (6,
    /// (3,0,0)).
    /// </summary>
    public static NoiseSample operator *(NoiseSample a, float b) { a.value *= b; a.derivative *= b; return a; }
    public static NoiseSample operator *(float a, NoiseSample b) { b.value *= a; b.derivative *= a; return b; }
}

public class NoiseTextureCreator : MonoBehaviour
{
    public NoiseTexturePreset[] presets;
}
