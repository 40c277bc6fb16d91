/*
 * Groups 2D points by repeated passes: each point joins the nearest cluster whose running mean
 * lies closer than a threshold, or starts a new cluster when none does. Passes repeat until one of
 * them moves no point. Cluster means are updated incrementally as points join and leave, and a
 * cluster that loses its last point is dropped. All working state lives in a static buffer that is
 * cleared at the start of each call, so calls must not overlap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Utility class for clustering points.
/// </summary>
public static class Clustering
{
    /// <summary>
    /// Internal class which represents a cluster of points.
    /// </summary>
    private class Cluster
    {
        public List<IClusterable> dataPoints = new List<IClusterable>();
        public Vector2 mean = Vector2.zero;

        public bool Empty { get { return dataPoints.Count == 0; } }

        public void Add(IClusterable point)
        {
            // Running mean without re-summing: a mean of (1,0) over one point, plus a new point at
            // (3,0), gives ((3,0) + (1,0)*1) / 2 = (2,0).
            mean = (point.GetPosition() + mean * dataPoints.Count) / (dataPoints.Count + 1);
            dataPoints.Add(point);
        }

        public void Remove(IClusterable point)
        {
            if (dataPoints.Contains(point))
            {
                // Reverses Add: a mean of (2,0) over two points, minus (3,0), gives ((4,0) -
                // (3,0)) / 1 = (1,0). Removing the last point divides by zero, but DoCluster then
                // drops the empty cluster, so that mean is never read. A point not in the list
                // changes nothing.
                mean = (mean * dataPoints.Count - point.GetPosition()) / (dataPoints.Count - 1);
                dataPoints.Remove(point);
            }
        }
    }

    //Pre-allocated buffer to store all of the clusters we can find
    private static List<Cluster> s_clusterBuffer = new List<Cluster>();

    /// <summary>
    /// Returns the clusters for the specified data points. The clusters are calculated such that points that are more than a particular distance away from each other do not belong to the same cluster.
    /// </summary>
    /// <typeparam name="T">A type that represents a point that can be clustered. This type must inherit from <see cref="IClusterable"/>.</typeparam>
    /// <param name="dataPoints">The points in question.</param>
    /// <param name="splitThreshold">This specifies the distance at which different data points should be separated into different clusters.</param>
    /// <returns>An array of clusters. Points in a same cluster are no more then <paramref name="splitThreshold" /> away from each other, and points in different clusters are at least <paramref name="splitThreshold" /> away from each other.</returns>
    public static T[][] DoCluster<T>(IList<T> dataPoints, float splitThreshold) where T : IClusterable
    {
        // Distances are compared squared to avoid square roots, so a threshold of 3 becomes 9.
        float thresholdSqr = splitThreshold * splitThreshold;

        //No data? Return an empty array.
        if (dataPoints.Count == 0)
            return new T[0][];

        //If only one data point is provided, return a single second-order array which contains the data point as the sole element.
        if (dataPoints.Count == 1)
        {
            T[][] singleton = new T[1][];
            singleton[0] = new T[1];
            singleton[0][0] = dataPoints[0];
            return singleton;
        }

        //Clear the cluster buffer
        s_clusterBuffer.Clear();

        //Previous cluster for each data point
        Cluster[] oldClusters = new Cluster[dataPoints.Count];

        //Prime our buffer with our very first cluster!
        Cluster firstCluster = new Cluster();
        firstCluster.Add(dataPoints[0]);
        s_clusterBuffer.Add(firstCluster);
        // oldClusters[i] holds the cluster that point i currently belongs to. It starts null for
        // every point except the first, which seeds the first cluster.
        oldClusters[0] = firstCluster;

        //Assignment has converged?
        bool converged = false;
        while(!converged)
        {
            //Assume it has - this value will be proven otherwise while the loop is running
            converged = true;

            //For each data point, we wish to determine which cluster it should be assigned to (or a new otherwise empty cluster).
            for(int i = 0; i < dataPoints.Count; ++i)
            {
                //Determine which mean it is closest to.
                float closestDistSqr = float.MaxValue;
                Cluster closestCluster = null;

                // Example with threshold 3 and points (0,0), (1,0) and (10,0). In pass one, (0,0)
                // stays in the seed cluster, (1,0) is 1 away and joins it (mean becomes (0.5,0)),
                // and (10,0) is 9.5 away and starts a new cluster. Pass two moves nothing, giving
                // [[(0,0),(1,0)],[(10,0)]].
                foreach(var cluster in s_clusterBuffer)
                {
                    float distSqr = (cluster.mean - dataPoints[i].GetPosition()).sqrMagnitude;

                    // The test is strictly less than the threshold, so a point exactly at the
                    // threshold distance from every mean starts its own cluster.
                    if(distSqr < closestDistSqr && distSqr < thresholdSqr)
                    {
                        closestDistSqr = distSqr;
                        closestCluster = cluster;
                    }
                }

                //If the closest cluster is valid...
                if(closestCluster != null)
                {
                    //...and we weren't previously assigned to said cluster, we must move to its cluster!
                    if(closestCluster != oldClusters[i])
                    {
                        //Clustering did not converge this pass!
                        converged = false;

                        //Update data structures
                        closestCluster.Add(dataPoints[i]);

                        // The new cluster is joined before the old one is left, and an old cluster
                        // left empty is removed, so the output never holds an empty array.
                        if (oldClusters[i] != null)
                        {
                            oldClusters[i].Remove(dataPoints[i]);
                            if (oldClusters[i].Empty)
                                s_clusterBuffer.Remove(oldClusters[i]);
                        }

                        oldClusters[i] = closestCluster;
                    }
                }
                else
                {
                    //Clustering did not converge this pass!
                    converged = false;

                    //Even the closest cluster was too far away. We need a new cluster here!
                    Cluster newCluster = new Cluster();
                    newCluster.Add(dataPoints[i]);
                    s_clusterBuffer.Add(newCluster);

                    //Update data structure
                    if (oldClusters[i] != null)
                    {
                        oldClusters[i].Remove(dataPoints[i]);
                        if (oldClusters[i].Empty)
                            s_clusterBuffer.Remove(oldClusters[i]);
                    }

                    oldClusters[i] = newCluster;
                }
            }
        }

        //Convert our internal cluster buffer to a nicely easy to parse jagged array!
        T[][] newClustersBuffer = new T[s_clusterBuffer.Count][];
        // Clusters come out in creation order, minus removed ones, and points within a cluster
        // appear in the order they joined.
        for(int i = 0; i < s_clusterBuffer.Count; ++i)
        {
            //New buffer to store this cluster's internal data points
            T[] thisCluster = new T[s_clusterBuffer[i].dataPoints.Count];
            newClustersBuffer[i] = thisCluster;

            //Store the contained data point for this cluster
            for(int j = 0; j < thisCluster.Length; ++j)
            {
                // The cast holds because only items of dataPoints, which are T, were ever added.
                newClustersBuffer[i][j] = (T)s_clusterBuffer[i].dataPoints[j];
            }
        }

        return newClustersBuffer;
    }
}
