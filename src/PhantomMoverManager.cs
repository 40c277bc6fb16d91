/*
 * Keeps pooled phantom mover objects. Initialize must run first: it creates a child container and
 * sets up the pool from a template. Allocate takes an object from the pool, sets its mover radius
 * and enables the mover; Free returns the object and disables its mover. The active list exists so
 * DrawDebug can outline each object in use.
 */
using System.Collections.Generic;
using UnityEngine;
using Onyx;
using Game;

public class PhantomMoverManager
{
    private const int m_initialPoolCapacity = 10;

    private List<GameObject> m_activePhantomMovers = new List<GameObject>();

    private GameObjectPool m_phantomMoverPool = new GameObjectPool();

    public PhantomMoverManager()
    {
    }

    public void Initialize(Transform transform, GameObject phantomMoverTemplate)
    {
        GameObject poolContainer = new GameObject("Phantom Mover Pool");
        poolContainer.transform.parent = transform;

        m_phantomMoverPool.Initialize(m_initialPoolCapacity, poolContainer.transform, phantomMoverTemplate);
    }

    public GameObject Allocate(Vector3 position, float radius)
    {
        GameObject phantomMover = m_phantomMoverPool.Allocate(position, Quaternion.identity);
        m_activePhantomMovers.Add(phantomMover);

        Mover mover = phantomMover.GetComponent<Mover>();
        mover.SetPhantomRadius(radius);
        // The radius is set before OnEnable runs, so the mover's enable logic sees the new radius.
        mover.OnEnable();

        return phantomMover;
    }

    public void Free(GameObject phantomMover)
    {
        m_phantomMoverPool.Free(phantomMover);
        m_activePhantomMovers.Remove(phantomMover);

        Mover mover = phantomMover.GetComponent<Mover>();
        mover.OnDisable();
    }

    public void DrawDebug()
    {
        int count = m_activePhantomMovers.Count;
        for (int i = 0; i < count; i++)
        {
            Mover m = m_activePhantomMovers[i].GetComponent<Mover>();
            GUIHelper.DrawCircle(m.transform.position, m.Radius, Color.cyan);
        }
    }
}
