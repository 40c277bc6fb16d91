/*
 * The graphics pipeline.
 */
using System;
using UnityEngine;

namespace Game.Graphics
{
    public class GraphicsPipeline
    {
    }
}
