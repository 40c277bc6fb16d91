/*
 * Stencil bit flags; TagMask covers the four low flags, and Highlight lies above it.
 */
using UnityEngine;

public class StencilBits {
  public const int StreamTile = 0x1;
  public const int Dynamics = 0x2;
  public const int Occluded = 0x4;
  public const int Slog = 0x8;
  
  public const int TagMask = 0xf;
  
  public const int Highlight = 0x10;
}
