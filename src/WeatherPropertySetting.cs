/*
 * Base for weather settings. Subclasses supply activity, copying and typed equality. The object
 * Equals override forwards to the typed form after an as-cast.
 */
using Game.GameData;
using UnityEngine;
using Onyx;
using Game;

public abstract class WeatherPropertySetting<T> where T : class
{
    public abstract bool IsActive { get; }
    public abstract void CopyFrom(T toCopy);
    protected abstract bool Equals(T other);
    protected WeatherPropertySetting()
    {
    }

    public override bool Equals(object obj)
    {
        T other = obj as T;
        if (other == null)
        {
            return false;
        }
        return Equals(other);
    }

    public override int GetHashCode()
    {
        // Uses the reference hash, so two equal settings can still hash differently.
        return base.GetHashCode();
    }
}
