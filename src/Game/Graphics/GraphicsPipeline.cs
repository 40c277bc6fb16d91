/*
 * Values shared between the render code and the game's shaders.
 */
namespace Game.Graphics
{
    public class GraphicsPipeline
    {
        /// <summary>The colour channels a shader pass writes (the shaders' _ColorMask property): one bit per channel, as the GPU takes them.</summary>
        public enum ColorMask
        {
            None = 0,
            A = 1,
            B = 2,
            G = 4,
            R = 8,
            RGB = R | G | B,
            All = RGB | A,
        }
    }
}
