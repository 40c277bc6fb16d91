/*
 * A named point (a GameObject tagged "AnchorPoint") that attachments snap to and follow
 * (AnchorPointAttachment); its tag sorts the points into kinds.
 */
using UnityEngine;

public class AnchorPoint : MonoBehaviour
{
    [Tooltip("The kind of anchor point this is; attachments report it.")]
    public string AnchorPointTag = string.Empty;
}
