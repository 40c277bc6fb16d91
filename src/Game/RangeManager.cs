using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class RangeManager : Onyx.SingletonBehavior<RangeManager>
    {
        public RangeManager()
        {

        }

        public struct Data
        {
            public int m_start;
            public int m_end;

            public Data(int start, int end)
            {
                m_start = start;
                m_end = end;
            }

            public static readonly Data Empty = new Data(0, 0);
        }

        public const float IntervalSlice = 5.0f;
        public const float ScenePadding = 20.0f; // padding to grab a few extra sets from each side

        public float LargestRadius
        {
            get { return m_largestRadius; }
        }

        public float LargestPerceptionDistance
        {
            get { return m_largestPerception; }
        }

        public float LargestHearingDistance
        {
            get { return m_largestHearing; }
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            Array.Resize(ref m_movers, 0);
            Array.Resize(ref m_factions, 0);
        }

        private void CalculateHints(float origin, float castDistance, out int startIndex, out int endIndex)
        {
            float totalSceneSize = Mathf.Abs(m_sceneMax - m_sceneMin);
            float offsetValue = Mathf.Abs(m_sceneMin);

            float startValue = origin - castDistance;
            startValue = RoundDown(startValue, IntervalSlice);
            startValue = Mathf.Max(startValue, m_sceneMin);

            float endValue = origin + castDistance;
            endValue = RoundUp(endValue, IntervalSlice);
            endValue = Mathf.Min(endValue, m_sceneMax);

            float translatedStart = startValue + offsetValue;
            float startPct = translatedStart / totalSceneSize;

            startIndex = (int)(startPct * m_numIntervals);

            float translatedEnd = endValue + offsetValue + IntervalSlice;
            float endPct = translatedEnd / totalSceneSize;

            endIndex = (int)(endPct * m_numIntervals);
        }

        float RoundUp(float baseValue, float interval)
        {
            float rem = baseValue % interval;

            if (rem == 0)
            {
                return baseValue;
            }

            return baseValue + (interval - rem);
        }

        float RoundDown(float baseValue, float interval )
        {
            float rem = baseValue % interval;

            if (rem == 0)
            {
                return baseValue;
            }

            return baseValue - (interval + rem);
        }

        public void SetMovers(List<Mover> movers)
        {
            if( movers == null)
            {
                Array.Resize(ref m_movers, 0);
            }
            else
            {
                Array.Resize(ref m_movers, movers.Count);
                movers.CopyTo(m_movers);
            }

            Array.Sort(m_movers, s_componentCompare);

            BuildMoverHints();
        }

        public Data GetFullRange()
        {
            return new Data(0, m_movers.Length);
        }

        public Data GetMoverRange(float origin, float castDistance)
        {
            Data returnData;
            returnData.m_start = 0;
            returnData.m_end = m_movers.Length;

            if (!m_sceneInfoValid)
            {
                return returnData; // return the full range if we don't know where to slice yet
            }

            int startIndex = 0;
            int endIndex = 0;

            castDistance += m_largestRadius; // need to make sure we capture objects that might not be in the radius, but may have their pivots in there
            CalculateHints(origin, castDistance, out startIndex, out endIndex);

            if( startIndex < 0 || startIndex >= m_moverHints.Count)
            {
                startIndex = 0;
            }

            if( endIndex <= 0 || endIndex >= m_moverHints.Count)
            {
                endIndex = m_moverHints.Count - 1;
            }

            int fullIndexA = m_moverHints[startIndex];
            int fullIndexB = m_moverHints[endIndex];

            if( fullIndexA < 0 || fullIndexB >= m_movers.Length)
            {
                return returnData; // just return the full data
            }

            returnData.m_start = fullIndexA;
            returnData.m_end = fullIndexB + 1; // Unity ranges are inclusive at start exclusive on end, so add one from the end side

            return returnData;
        }

        public Mover GetMover(int index)
        {
            if (!m_sceneInfoValid)
            {
                return Mover.Movers[index];
            }

            return m_movers[index];
        }

        void BuildMoverHints()
        {
            m_moverHints.Clear();

            if (!CalculateSceneInfo())
            {
                return;
            }

            int moverSearchIndex = 0;
            int hintSearchIndex = 0;

            int moverCount = m_movers.Length;

            // if the count changed, recalculate the largest size
            if (m_lastMoverCount != moverCount)
            {
                m_largestRadius = 0.0f;
            }

            for (int i = 0; i < m_numIntervals; i++)
            {
                float idx = i + 1.0f;
                float max = m_sceneMin + (IntervalSlice * idx);

                // assume that the movers are sorted, either by chance or by design
                // also, assume that the scene is the same length as the background. potential for orphans!
                m_moverHints.Add(hintSearchIndex); // m_moverHints should always match size with m_numIntervals. Add it here so we can continue on spare number

                for (int j = moverSearchIndex; j < moverCount; j++)
                {
                    var mover = m_movers[j];

                    if (m_lastMoverCount != moverCount && mover.gameObject.activeInHierarchy && mover.Radius > m_largestRadius)
                    {
                        m_largestRadius = mover.Radius;
                    }

                    float moverX = mover.transform.position.x;

                    if (moverX > max)
                    {
                        moverSearchIndex = j;
                        hintSearchIndex = j;
                        break;
                    }
                    else if (j == moverCount - 1)
                    {
                        moverSearchIndex = j + 1;
                        hintSearchIndex = j;
                    }
                }
            }

            m_lastMoverCount = moverCount;
        }

        static int ComponentCompare(Component a, Component b)
        {
            float x = a.transform.position.x;
            float y = b.transform.position.x;

            if (x > y)
            {
                return 1;
            }
            else if( x == y)
            {
                return 0;
            }

            return -1;
        }

        public void SetFactions(List<Faction> factions)
        {
            if(factions == null )
            {
                Array.Resize(ref m_factions, 0);
            }
            else
            {
                Array.Resize(ref m_factions, factions.Count);
                factions.CopyTo(m_factions);
            }

            Array.Sort(m_factions, s_componentCompare);

            BuildFactionHints();
        }

        public Data GetFactionRange(float origin, float castDistance)
        {
            Data returnData;
            returnData.m_start = 0;
            returnData.m_end = m_factions.Length;

            if(!m_sceneInfoValid)
            {
                return returnData; // return the full range if we don't know where to slice yet
            }

            int startIndex = 0;
            int endIndex = 0;

            CalculateHints(origin, castDistance, out startIndex, out endIndex);

            if (startIndex < 0 || startIndex >= m_factionHints.Count)
            {
                startIndex = 0;
            }

            if (endIndex <= 0 || endIndex >= m_factionHints.Count)
            {
                endIndex = m_factionHints.Count - 1;
            }

            int fullIndexA = m_factionHints[startIndex];
            int fullIndexB = m_factionHints[endIndex];

            if (fullIndexA < 0 || fullIndexB >= m_factions.Length)
            {
                return returnData; // just return the full data
            }

            returnData.m_start = fullIndexA;
            returnData.m_end = fullIndexB + 1; // Unity ranges are inclusive at start exclusive on end, so add one from the end side

            return returnData;
           
        }

        public Data GetFactionScreenRange(float buffer)
        {
            // make sure we don't render stuff outside the bounds

            Camera cam = Onyx.OnyxMainCamera.MainCamera;

            if(cam == null)
            {
                return Data.Empty; // return the empty path if the camera isn't ready yet
            }

            CameraControl cc = Onyx.SingletonBehavior<CameraControl>.Instance;

            // Move a ray split down the center of the scren left to right
            float verticalCenter = cam.pixelHeight * 0.5f;
            float horizontalCenter = cam.pixelWidth * 0.5f;

            // we don't need the y value, because we have a top down camera and move the scene in x
            Vector3 center = cc.ProjectScreenCoordsToGroundPlane(cam, new Vector3(horizontalCenter, verticalCenter, 0.0f));
            Vector3 leftEdge = cc.ProjectScreenCoordsToGroundPlane(cam, new Vector3(0.0f, verticalCenter, 0.0f));
            Vector3 rightEdge = cc.ProjectScreenCoordsToGroundPlane(cam, new Vector3(cam.pixelWidth, verticalCenter, 0.0f));
            
            float distance = Mathf.Abs(rightEdge.x - leftEdge.x) + buffer;

            return GetFactionRange(center.x, distance);
        }

        public Faction GetFaction(int index)
        {
            if(!m_sceneInfoValid)
            {
                return Faction.ActiveFactionComponents[index];
            }

            return m_factions[index];
        }

        void BuildFactionHints()
        {
            m_factionHints.Clear();

            if(!CalculateSceneInfo())
            {
                return;
            }

            int factionSearchIndex = 0;
            int hintSearchIndex = 0;

            int factionCount = m_factions.Length;

            // if the count changed, recalculate the largest size
            if (m_lastFactionCount != factionCount) // only recalculate if the count changed. else you'll recalc it every time values change, which is too often
            {
                m_largestPerception = 0.0f;
                m_largestHearing = 0.0f;
            }

            for (int i = 0; i < m_numIntervals; i++)
            {
                float idx = i + 1.0f;
                float max = m_sceneMin + (IntervalSlice * idx);

                // assume that the movers are sorted, either by chance or by design
                // also, assume that the scene is the same length as the background. potential for orphans!
                m_factionHints.Add(hintSearchIndex); // m_factionHints should always match size with m_numIntervals. Add it here so we can continue on sparse number

                for (int j = factionSearchIndex; j < factionCount; j++)
                {
                    var faction = m_factions[j];

                    if (m_lastFactionCount != factionCount && faction.gameObject.activeInHierarchy)
                    {
                        AIController aIController = faction.AIController;

                        if (aIController != null)
                        {
                            float perceptionDistance = aIController.PerceptionDistance;
                            float stealthDistance = aIController.StealthedCharacterHearingDistance;

                            if (perceptionDistance > m_largestPerception)
                            {
                                m_largestPerception = perceptionDistance;
                            }

                            if (stealthDistance > m_largestHearing)
                            {
                                m_largestHearing = stealthDistance;
                            }
                        }
                    }

                    float modelX = faction.transform.position.x;

                    if (modelX > max)
                    {
                        factionSearchIndex = j;
                        hintSearchIndex = j;
                        break;
                    }
                    else if (j == factionCount - 1)
                    {
                        factionSearchIndex = j+1;
                        hintSearchIndex = j;
                    }
                }
            }

            m_lastFactionCount = factionCount;
        }

        bool CalculateSceneInfo()
        {
            LevelInfo li = Onyx.SingletonBehavior<LevelInfo>.Instance;

            if (li)
            {
                // The quad spans origin + a * width * AxisX + b * height * AxisY for a, b in [0, 1].
                Vector3 axisX = li.m_backgroundQuadAxisX * li.m_backgroundQuadWidth;
                Vector3 axisY = li.m_backgroundQuadAxisY * li.m_backgroundQuadHeight;

                m_sceneMin = li.m_backgroundQuadOrigin.x + Mathf.Min(0f, axisX.x) + Mathf.Min(0f, axisY.x);
                m_sceneMax = li.m_backgroundQuadOrigin.x + Mathf.Max(0f, axisX.x) + Mathf.Max(0f, axisY.x);

                m_sceneMin = RoundDown(m_sceneMin, IntervalSlice);
                m_sceneMax = RoundUp(m_sceneMax, IntervalSlice);

                if (m_sceneMax > m_sceneMin)
                {
                    m_sceneMin -= ScenePadding;
                    m_sceneMax += ScenePadding;

                    m_numIntervals = (int)(Mathf.Abs(m_sceneMax - m_sceneMin) / IntervalSlice);
                    m_sceneInfoValid = true;

                    return m_sceneInfoValid;
                }
            }

            m_sceneInfoValid = false;
            
            return m_sceneInfoValid;
        }

        Mover[] m_movers;
        Faction[] m_factions;

        List<int> m_moverHints = new List<int>();
        List<int> m_factionHints = new List<int>();

        float m_sceneMin;
        float m_sceneMax;
        int m_numIntervals;
        bool m_sceneInfoValid = false;

        int m_lastMoverCount;
        int m_lastFactionCount;

        float m_largestRadius;
        float m_largestPerception;
        float m_largestHearing;

        static readonly Comparison<Component> s_componentCompare = ComponentCompare;
    }
}
