/*
 * Orders see-through materials for one camera every frame. During rendering, objects call Add with
 * their sorting layer, material and depth. In OnPreRender, each layer's list is sorted farthest
 * first and the materials get increasing render queue values. Layers are taken in the order set up
 * in Start. OnPostRender empties the lists, so each frame starts fresh. Add must come after Start,
 * which builds the lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OparentCamera : MonoBehaviour
{
    private struct Entry
    {
        private readonly Material mat;
        private readonly float dist;

        public Entry(Material mat_, float dist_)
        {
            mat = mat_;
            dist = dist_;
        }

        public Material Material
        {
            get
            {
                return mat;
            }
        }

        public float Dist
        {
            get
            {
                return dist;
            }
        }
    }

    private List<Entry>[] m_layers;
    private Dictionary<int, int> m_idToIndex;

    void Start()
    {
        // One entry list per sorting layer, indexed by the layer's position in the value ordering
        // built below, not by its id.
        m_layers = new List<Entry>[SortingLayer.layers.Length];
        for (int i = 0; i < m_layers.Length; i++)
        {
            m_layers[i] = new List<Entry>();
        }

        int[] ids = new int[SortingLayer.layers.Length];
        for (int i = 0; i < SortingLayer.layers.Length; i++)
        {
            ids[i] = i;
        }
        // Orders the layer indices by SortingLayer value using the comparison below, so the list
        // order follows layer order.
        IListExtender.StableSort<int>(ids, (int lhs, int rhs) => {

            return SortingLayer.layers[lhs].value - SortingLayer.layers[rhs].value;
        });

        m_idToIndex = new Dictionary<int, int>(SortingLayer.layers.Length);
        for (int i = 0; i < SortingLayer.layers.Length; i++)
        {
            // Maps each layer id to its ordered slot. Add relies on this map and throws
            // KeyNotFoundException for an id missing from it.
            m_idToIndex[SortingLayer.layers[ids[i]].id] = i;
        }
    }

    void OnPreRender()
    {
        int currQueue = 2013;
        for (int i = 0; i < m_layers.Length; i++)
        {
            // Sorts in descending order of distance, so the farthest material gets the lowest
            // queue and is drawn first.
            m_layers[i].Sort((Entry lhs, Entry rhs) => {
                return -lhs.Dist.CompareTo(rhs.Dist);
            });
            for (int j = 0; j < m_layers[i].Count; j++)
            {
                // Queues increase across all layers in order, so later layers draw after earlier
                // ones. For example, first-layer distances 5, 2 and 9 get queues 2013 (9), 2014
                // (5) and 2015 (2).
                m_layers[i][j].Material.renderQueue = currQueue++;
                // Caps the queue at 2449, so once the cap is reached every remaining material
                // shares 2449.
                currQueue = Math.Min(currQueue, 2449);
            }
        }
    }

    void OnPostRender()
    {
        for (int i = 0; i < m_layers.Length; i++)
        {
            // Clears every list after rendering, so entries never carry over into the next frame.
            m_layers[i].Clear();
        }
    }

    public void Add(int sortingLayerID, Material mtl, float dist)
    {
        m_layers[m_idToIndex[sortingLayerID]].Add(new Entry(mtl, dist));
    }
}
