/*
 * MonoBehaviour carrying a single integer, Start, set in the Inspector.
 */
using Game.UI;
using UnityEngine;

public class UIFontLNums : MonoBehaviour
{
    public int Start;
}
