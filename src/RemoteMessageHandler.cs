/*
 * Component with no members, listed in the Add Component menu.
 */
using UnityEngine;
using Onyx;

[AddComponentMenu( "Miscellaneous/Remote Message Handler" )]
public class RemoteMessageHandler : MonoBehaviour
{
}
