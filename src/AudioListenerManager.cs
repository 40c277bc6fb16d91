using Onyx;
using Game;
using Game.GameData;
using UnityEngine;
using System.Collections.Generic;

public class AudioListenerManager
{
    private Game.GameData.PositionalAudioComponent m_defaultData
    {
        get { return GameAudioManager.Instance.settingsData.PositionalAudioComponent; }
    }
    public static AudioListenerManager Instance { get; private set; }

    public AudioListenerManager()
    {
        if (AudioListenerManager.Instance != null)
        {
        }
        AudioListenerManager.Instance = this;
    }

    public void PreloadDefaultData()
    {
    }

    public void OnLevelLoaded()
    {
        m_audioMeshCollider = null;

        if (LevelInfo.Instance)
        {
            // Grab the mesh filter.
            MeshFilter audioMeshFilter = LevelInfo.Instance.m_audioMesh;
            if (audioMeshFilter != null)
            {
                // Set the mesh collider if it exists.
                m_audioMeshCollider = audioMeshFilter.GetComponent<MeshCollider>();
            }
        }

        m_forcePosition = true;
        Update();
    }

    public void SetMainCamera(Camera camera)
    {
        m_mainCamera = camera;
        m_forcePosition = true;
    }

    public void ClearMainCamera()
    {
        m_mainCamera = null;
    }

    /// <summary>
    /// Update the listener position.
    /// </summary>
    public void Update()
    {
        if (m_mainCamera != null)
        {
            // Find the center of the screen.
            float screenCenterX = m_mainCamera.pixelWidth * 0.5f;
            float screenCenterY = m_mainCamera.pixelHeight * 0.5f;
            // Grab the corresponding view space ray from the camera.
            Ray cameraRay = m_mainCamera.ScreenPointToRay(new Vector3(screenCenterX, screenCenterY, 0.0f));

            Vector3 goalListenerPosition;
            if (m_audioMeshCollider == null)
            {
                // Without an audio mesh, the listener position comes from the walk mesh.
                goalListenerPosition = this.GetWalkMeshListenerPosition(cameraRay);
            }
            else
            {
                // Find the listener position from the audio mesh.
                goalListenerPosition = this.GetAudioMeshListenerPosition(cameraRay);
            }

            this.UpdateListenerPosition(goalListenerPosition);
        }
        else
        {
            GlobalAudioManager.Instance.SetListenerTransform(Vector3.zero, Quaternion.identity);
        }
    }

    private void UpdateListenerPosition(Vector3 goalListenerPosition)
    {
        m_currentListenerPosition = Vector3.MoveTowards(m_currentListenerPosition, goalListenerPosition, m_deltaPositionMaxPerSecond * Time.unscaledDeltaTime);

        if (m_forcePosition)
        {
            m_currentListenerPosition = goalListenerPosition;
            m_forcePosition = false;
        }
        else
        {
            // Ignore the height axis for the listener position so that the listener doesn't change the panning when the player moves up/down.
            m_currentListenerPosition.x = goalListenerPosition.x;
            m_currentListenerPosition.z = goalListenerPosition.z;
        }

        // Remove pitch and roll axes of rotation.
        Vector3 listenerRotation = m_mainCamera.transform.localRotation.eulerAngles;
        listenerRotation.x = 0;
        listenerRotation.z = 0;

        GlobalAudioManager.Instance.SetListenerTransform(m_currentListenerPosition, Quaternion.Euler(listenerRotation));
    }

    /// <summary>
    /// Returns the position on the audio mesh where the ray intersects.
    /// If the audio mesh returns an invalid intersection, the intersection with the walk mesh is returned instead.
    /// </summary>
    private Vector3 GetAudioMeshListenerPosition(Ray cameraRay)
    {
        RaycastHit cameraRaycastHit;
        if (m_audioMeshCollider.Raycast(cameraRay, out cameraRaycastHit, float.MaxValue))
        {
            return cameraRaycastHit.point;
        }

        // If the ray does not intersect with the audio mesh, then use the walk mesh position instead.
        return this.GetWalkMeshListenerPosition(cameraRay);
    }

    /// <summary>
    /// Returns the position on the walk mesh where the ray intersects.
    /// If the walk mesh returns an invalid intersection, the intersection with the audio plane is returned instead.
    /// </summary>
    private Vector3 GetWalkMeshListenerPosition(Ray cameraRay)
    {
        RaycastHit walkMeshRaycastHit;
        if (GameUtilities.Raycast(cameraRay, out walkMeshRaycastHit, 1000.0f, LayerUtility.FindLayerMask("Walkable")))
        {
            return walkMeshRaycastHit.point;
        }

        // If the ray does not intersect with the walk mesh, then get the plane position instead.
        return this.GetAudioPlaneListenerPosition(cameraRay);
    }

    /// <summary>
    /// Returns the position on the origin plane where the camera ray intersects.
    /// </summary>
    private Vector3 GetAudioPlaneListenerPosition(Ray cameraRay)
    {
        // Modify the origin plane distance with the height of the current listener position.
        m_originPlane.distance = -m_currentListenerPosition.y;

        return GameUtilities.GetPlaneRayIntersectionPosition(m_originPlane, cameraRay);
    }

    /// <summary>
    /// Draws the listener position and facing direction while playing.
    /// </summary>
    public void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            Vector3 listenerPosition = GlobalAudioManager.Instance.GetListenerPosition();
            Quaternion listenerRotation = GlobalAudioManager.Instance.GetListenerRotation();

            Gizmos.DrawSphere(listenerPosition, 0.5f);
            Gizmos.DrawLine(listenerPosition, listenerPosition + (listenerRotation * Vector3.forward).normalized * 3.0f);
        }
    }

    /// <summary>
    /// Returns the position with its height set to the average height of the party members visible on screen.
    /// </summary>
    private Vector3 BiasListenerPositionToVisiblePartyMembers(Vector3 listenerPosition)
    {
        float sumVisiblePartyMemberPositionY = 0;
        int visiblePartyMemberCount = 0;
        List<PartyMember> activePartyMembers = PartyManager.Instance.GetActivePartyMembers();

        for (int i = 0; i < activePartyMembers.Count; ++i)
        {
            Vector3 partyMemberScreenPosition = m_mainCamera.WorldToViewportPoint(activePartyMembers[i].transform.position);
            if (partyMemberScreenPosition.x >= 0 &&
                partyMemberScreenPosition.x <= 1 &&
                partyMemberScreenPosition.y >= 0 &&
                partyMemberScreenPosition.y <= 1)
            {
                sumVisiblePartyMemberPositionY += activePartyMembers[i].transform.position.y;
                ++visiblePartyMemberCount;
            }
        }

        if (visiblePartyMemberCount > 0)
        {
            float averageVisiblePartyMemberPositionY = sumVisiblePartyMemberPositionY / visiblePartyMemberCount;
            listenerPosition.y = averageVisiblePartyMemberPositionY;
        }

        return listenerPosition;
    }

    private const float m_deltaPositionMaxPerSecond = 30.0f;

    private Camera m_mainCamera = null;
    private MeshCollider m_audioMeshCollider;
    Plane m_originPlane = new Plane(new Vector3(0, 1, 0), 0);
    private Vector3 m_currentListenerPosition;

    private bool m_forcePosition = false;
}
