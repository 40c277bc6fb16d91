/*
 * A point on the screen that Clustering can group with its neighbours.
 */
using UnityEngine;

public interface IClusterable
{
    Vector2 GetPosition();
}
