/*
 * Treats an ordered list of control points as one curve whose parameter t runs from 0 at the first
 * point to 1 at the last, with each segment taking an equal share of t. Evaluate gives positions
 * by Catmull-Rom through neighbouring points, while EvaluateZoom eases the per-point zoom values
 * separately. GetClosestPoint and GetVelocity work in the flat XZ plane, and both drawing methods
 * sample Evaluate.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SplineControlPoint {
    public Vector3 position = Vector3.zero;
    public float zoomValue = 1f;
}

[System.Serializable]
public class Spline {

    #region Variables
    public List<SplineControlPoint> points = new List<SplineControlPoint>();
    #endregion

    #region Public Methods

    public void Clear() {
        points.Clear();
    }

    public void AddPoint(Vector3 p, float zoomValue = 1f) {
        SplineControlPoint newPoint = new SplineControlPoint();
        newPoint.position = p;
        newPoint.zoomValue = zoomValue;
        points.Add(newPoint);
    }

    public void RemoveLastPoint() {
        if(points.Count > 0)
            points.RemoveAt(points.Count - 1);
    }

    public void InsertPoint(Vector3 p, float t) {
        // With 5 points and t = 0.6, v is 2.4 and segment is 2, so the point goes in at index 3,
        // between old points 2 and 3; its zoom stays at the default 1.
        float v = t * (points.Count-1);
        int segment = (int)v;
        SplineControlPoint newPoint = new SplineControlPoint();
        newPoint.position = p;
        int idx = Mathf.Min(points.Count - 1, segment + 1);
        points.Insert(idx, newPoint);
    }

    #endregion


    #region Evaluate
    public Vector3 Evaluate(float t) {
        // With 5 points and t = 0.6, v is 2.4, giving segment 2 and local fraction 0.4; neighbour
        // indices are clamped, so end points stand in for missing neighbours, and t = 1 lands
        // exactly on the last point.
        float v = t * (points.Count-1);
        int segment = (int)v;
        v -= segment;
        
        int p0 = Mathf.Max( 0, segment - 1);
        int p1 = Mathf.Min(points.Count - 1, segment + 1);
        int p2 = Mathf.Min(points.Count - 1, segment + 2);

        return CatmullRom(v, points[p0].position, points[segment].position, points[p1].position, points[p2].position);

    }

    public float EvaluateZoom(float t)
    {
        // With 5 points and t = 0.6, segment 2 spans t from 0.5 to 0.75, so p0Ratio is 0.4 and
        // zoom eases between points 2 and 3; at the last point there is no next value, so its zoom
        // is returned as is.
        int segment = Mathf.Clamp((int)(t * (points.Count-1)), 0, points.Count-1);
        int p0 = Mathf.Min(points.Count - 1, segment + 1);

        if(segment == p0)
            return points[segment].zoomValue;
        
        float segBy = segment / (float)(points.Count - 1);
        float p0By = p0 / (float)(points.Count - 1);

        float diffT = t - segBy;
        float diffP0 = p0By - segBy;

        float p0Ratio = diffT / diffP0;

        return Mathf.SmoothStep(points[segment].zoomValue, points[p0].zoomValue, p0Ratio);
    }

    public float GetClosestPoint(Vector3 p, out float d) {
        d = float.MaxValue;
        float result = 0f;
        // Samples the curve every 0.005 of t and keeps the nearest; only the sample's y is zeroed,
        // so the height of p still adds to d.
        for(float i = 0f; i <= 1f; i += 0.005f) {
            Vector3 x = Evaluate(i);
            x.y = 0f;
            float dist = Vector3.Distance(p, x);
            if(dist < d) {
                d = dist;
                result = i;
            }
        }
        return result;
    }

    public Vector3 GetVelocity(float t, float d) {
        // Past distance 20 there is no pull; below it the length falls linearly from 1 at d = 0,
        // so d = 5 gives 0.75, along the flattened direction just ahead of t.
        if(d > 20f)
        	return Vector3.zero;
        Vector3 closest = this.Evaluate(t);
        closest.y = 0f;
        Vector3 ahead = Evaluate(t+0.005f);
        ahead.y = 0f;
        float factor = Mathf.Lerp(1f, 0f, d / 20f);
        return Vector3.Normalize(ahead - closest) * factor;
    }
    #endregion


    #region Private
    /// <summary>
    /// At t = 0 only p2 counts and at t = 1 only p3, so the curve passes through every control
    /// point.
    /// </summary>
    private Vector3 CatmullRom (float t, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4) {
		float t2 = t * t;
		float t3 = t2 * t;
		return p1 * (-t3 + 2.0f * t2 - t) * 0.5f + p2 * (3.0f * t3 - 5.0f * t2 + 2.0f) * 0.5f + p3 * (-3.0f * t3 + 4.0f * t2 + t) * 0.5f + p4 * (t3 - t2) * 0.5f;
    }
    #endregion


    public void DrawSpline () {
        for(int i = 0; i < points.Count; ++i) {
            Game.GUIHelper.DrawCircle(this.points[i].position, 0.5f, Color.red);
            Game.GUIHelper.DrawLabel(this.points[i].position, this.points[i].position.ToString(), Color.white, -3);
            Game.GUIHelper.DrawLabel(this.points[i].position + new Vector3(0,0,0), this.points[i].zoomValue.ToString(), Color.cyan, -6);
        }

        if(points.Count >= 2) {
            // Ten samples per control point, so 5 points draw 50 line pieces; pointB keeps the
            // previous sample.
            int precision = Mathf.Max(1, this.points.Count * 10);
            Vector3 pointA = Vector3.zero;
            Vector3 pointB = Vector3.zero;
            for(int i = 0; i <= precision; ++i) {
                float t = (float)i / precision;
                pointA = this.Evaluate(t);
                if(i > 0)
                    Game.GUIHelper.DrawLine(pointA, pointB, Color.cyan);
                pointB = pointA;
            }
        }
    }
    /// <summary>
    /// Spline is not a component, so this runs only when a component's gizmo callback calls it; the
    /// identity matrix keeps positions in world space.
    /// </summary>
    public void OnDrawGizmos() {
        Gizmos.color = Color.red;
        Gizmos.matrix = Matrix4x4.identity;
        for(int i = 0; i < points.Count; ++i) {
            Gizmos.DrawSphere(this.points[i].position, 0.5f);
        }
        Gizmos.color = Color.cyan;
        if(points.Count >= 2) {
            int precision = Mathf.Max(1, this.points.Count * 10);
            Vector3 pointA = Vector3.zero;
            Vector3 pointB = Vector3.zero;
            for(int i = 0; i <= precision; ++i) {
                float t = (float)i / precision;
                pointA = this.Evaluate(t);
                if(i > 0)
                    Gizmos.DrawLine(pointA, pointB);
                pointB = pointA;
            }
        }
    }
}
