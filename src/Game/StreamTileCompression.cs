/*
 * Decodes a streamed tile's split JPEG assets from an asset bundle and recombines them into one
 * ARGB32 texture, which is then GPU-compressed. LoadTexture picks the layout by tile type. Colour
 * tiles use an RGB image plus an optional alpha image. Height and normal tiles use two images
 * whose red channels become the alpha and green channels. Both paths decode through LoadJpeg,
 * destroy each intermediate texture once its pixels are copied, and add timings and sizes to the
 * compressionStats of the StreamTileManager singleton. A required image that fails to load yields
 * null.
 */
using UnityEngine;

namespace Game
{
    // Struct definition for the debug menu to track some compression stats of the stream tiles as they load asynchronusly    
    public struct StreamTileCompressionStats
    {
        /// <summary>
        /// Total bytes of the source JPEG assets read, summed over every loaded tile.
        /// </summary>
        public int jpegSize;
        /// <summary>
        /// Sum of width times height of each compressed tile, one unit per pixel; a 256 by 256 tile
        /// adds 65536.
        /// </summary>
        public int dxtSize;
        /// <summary>
        /// Sum of width times height times 4 for each tile, the size of its uncompressed ARGB32
        /// pixels; a 256 by 256 tile adds 262144.
        /// </summary>
        public int texMemSize;
        public float assetBundleTime;
        /// <summary>
        /// Seconds, measured with Time.realtimeSinceStartup, spent decoding, merging and uploading
        /// pixels before compression.
        /// </summary>
        public float jpegTime;
        /// <summary>
        /// Seconds spent inside Texture2D.Compress.
        /// </summary>
        public float dxtTime;
        public float totalStagingTime;

        /// <summary>
        /// Zeroes every counter so a new measuring period starts from nothing; the load methods in
        /// this class only ever add to these fields.
        /// </summary>
        public void Reset()
        {
            jpegSize = 0;
            dxtSize = 0;
            texMemSize = 0;
            assetBundleTime = 0.0f;
            jpegTime = 0.0f;
            dxtTime = 0.0f;
            totalStagingTime = 0.0f;
        }
    }

    // Static helper class to encapsulate some work in bitwise reconstruction and JPEG decompression
    public static class StreamTileCompression
    {
        /// <summary>
        /// Builds the path as levelDataPath + "Textures/" + texturePath + fileName and dispatches
        /// on tile type. Background, Albedo and Specular use the colour-plus-alpha layout, while
        /// Height and Normal use the two-channel layout. Any other type is logged and returns null.
        /// </summary>
        public static Texture2D LoadTexture(StreamTileType streamTileType, AssetBundle bundle, string levelDataPath, string texturePath, string fileName, bool outputErrors)
        {
            string textureBasePath = levelDataPath + "Textures/";
            string filePath = textureBasePath + texturePath + fileName;

            switch (streamTileType)
            {
                case StreamTileType.Background:
                case StreamTileType.Albedo:
                case StreamTileType.Specular:
                    return LoadTexture_RGBA(streamTileType, bundle, filePath, fileName, outputErrors);

                case StreamTileType.Height:
                case StreamTileType.Normal:
                    return LoadTexture_XY(streamTileType, bundle, filePath, fileName, outputErrors);

                default:
                    Debug.Log("StreamTileCompression::LoadTexture() - stream tile type " + streamTileType.ToString() + " not implemented");
                    break;
            }
            return null;
        }

        public static Texture2D LoadTexture_RGBA(StreamTileType streamTileType, AssetBundle bundle, string filePath, string fileName, bool outputErrors)
        {
            float jpegStart = Time.realtimeSinceStartup;
            int rgbBytes;
            // The RGB image is required; without it nothing else is allocated and null is
            // returned.
            Texture2D jpegRGB = LoadJpeg(bundle, filePath + postFixRGB, fileName + postFixRGB, false, out rgbBytes);

            if (null == jpegRGB)
            {
                if (outputErrors)
                {
                    Debug.LogError("StreamTileCompression::LoadTexture_RGBA() - failed to load RGB jpeg");
                }
                return null;
            }

            // Get colors from the RGB texture
            Color32[] colorsRGB = jpegRGB.GetPixels32();
            // Colours are copied into a separate array so the RGB texture can be destroyed before
            // the alpha image is decoded, which keeps only one decoded JPEG alive at a time.
            Color32[] colorsRGBA = new Color32[jpegRGB.width * jpegRGB.height];

            const TextureFormat textureFormat = TextureFormat.ARGB32;
            Texture2D jpegRGBA = new Texture2D(jpegRGB.width, jpegRGB.height, textureFormat, false, false);
            jpegRGBA.name = "DecompressedStreamTileRGBA";

            for (int y = 0; y < jpegRGBA.height; ++y)
            {
                for (int x = 0; x < jpegRGBA.width; ++x)
                {
                    // Set RGB from the RGB texture
                    int i = y * jpegRGBA.width + x;
                    // Pixels are indexed row-major as y * width + x; on a 4-wide image, x = 1 and
                    // y = 2 give index 9.
                    colorsRGBA[i] = colorsRGB[i];
                }
            }

            // Delete the RGB texture
            GameObject.DestroyImmediate(jpegRGB); // shouldn't really be allocated until we need it because that's part of the problem of streaming assets

            // Attempt to load alpha channel
            int alphaBytes;
            // The alpha image is optional. When it is missing, alphaBytes is 0 and each pixel
            // keeps the alpha it had in the RGB texture.
            Texture2D jpegA = LoadJpeg(bundle, filePath + postFixA, fileName + postFixA, false, out alphaBytes);
            if (null != jpegA)
            {
                // Get colors from the A texture
                Color32[] colorsA = jpegA.GetPixels32();

                for (int y = 0; y < jpegRGBA.height; ++y)
                {
                    for (int x = 0; x < jpegRGBA.width; ++x)
                    {
                        // Get the final A value from the decompressed _A asset
                        int i = y * jpegRGBA.width + x;
                        Color32 col32 = colorsA[i];
                        // The red channel of the alpha image becomes this pixel's alpha. The index
                        // assumes the alpha image has the same width and height as the RGB image.
                        colorsRGBA[i].a = col32.r;
                    }
                }

                // Delete the alpha texture
                GameObject.DestroyImmediate(jpegA);
            }

            // SetPixels32 followed by Apply uploads the merged pixels, and this must happen before
            // Compress, which works on the texture's current contents.
            jpegRGBA.SetPixels32(colorsRGBA);
            jpegRGBA.Apply();

            // jpegTime is taken here so it covers decoding, the merge loops and the upload, but
            // not compression.
            Onyx.SingletonBehavior<StreamTileManager>.Instance.compressionStats.jpegTime += (Time.realtimeSinceStartup - jpegStart);

            // Compress
            float dxtStart = Time.realtimeSinceStartup;
            // Compress(false) requests the faster, lower-quality GPU compression.
            jpegRGBA.Compress(false);
            Onyx.SingletonBehavior<StreamTileManager>.Instance.compressionStats.dxtTime += (Time.realtimeSinceStartup - dxtStart);

            // Counts only the JPEG bytes actually read, so a tile without an alpha image adds just
            // its RGB size.
            Onyx.SingletonBehavior<StreamTileManager>.Instance.compressionStats.jpegSize += (rgbBytes + alphaBytes);
            Onyx.SingletonBehavior<StreamTileManager>.Instance.compressionStats.dxtSize += (jpegRGBA.width * jpegRGBA.height);
            Onyx.SingletonBehavior<StreamTileManager>.Instance.compressionStats.texMemSize += (jpegRGBA.width * jpegRGBA.height * 4);

            return jpegRGBA;
        }

        public static Texture2D LoadTexture_XY(StreamTileType streamTileType, AssetBundle bundle, string filePath, string fileName, bool outputErrors)
        {
            float jpegStart = Time.realtimeSinceStartup;
            int xBytes;
            Texture2D jpegX = LoadJpeg(bundle, filePath + postFixX, fileName + postFixX, false, out xBytes);

            if (null == jpegX)
            {
                if (outputErrors)
                {
                    Debug.LogError("StreamTileCompression::LoadTexture_XY() - failed to load X jpeg for " + streamTileType.ToString());
                }
                return null;
            }

            int yBytes;
            // Both images are required; if Y fails, X is destroyed before returning so its decoded
            // texture is not left behind.
            Texture2D jpegY = LoadJpeg(bundle, filePath + postFixY, fileName + postFixY, false, out yBytes);

            if (null == jpegY)
            {
                if (outputErrors)
                {
                    Debug.LogError("StreamTileCompression::LoadTexture_XY() - failed to load Y jpeg for " + streamTileType.ToString());
                }
                GameObject.DestroyImmediate(jpegX);
                return null;
            }

            // Get colors from the X and Y jpegs
            Color32[] colorsX = jpegX.GetPixels32();
            Color32[] colorsY = jpegY.GetPixels32();
            Color32[] colorsDecompressed = new Color32[jpegX.width * jpegX.height];

            const TextureFormat textureFormat = TextureFormat.ARGB32;
            const bool mipMaps = true;
            Texture2D jpegDecomp = new Texture2D(jpegX.width, jpegX.height, textureFormat, false, mipMaps);
            jpegDecomp.name = "DecompressedStreamTileXY";

            for (int y = 0; y < jpegDecomp.height; ++y)
            {
                for (int x = 0; x < jpegDecomp.width; ++x)
                {
                    // Set the XY stored in the BA of the destination tile
                    int i = y * jpegDecomp.width + x;
                    // X goes into alpha and Y into green, with red and blue cleared. For example,
                    // X red 200 and Y red 50 give (r 0, g 50, b 0, a 200).
                    colorsDecompressed[i].a = colorsX[i].r;
                    colorsDecompressed[i].g = colorsY[i].r;
                    colorsDecompressed[i].r = 0;
                    colorsDecompressed[i].b = 0;
                }
            }

            // Delete the X and Y textures
            GameObject.DestroyImmediate(jpegX); // shouldn't really be allocated until we need it because that's part of the problem of streaming assets
            GameObject.DestroyImmediate(jpegY); // shouldn't really be allocated until we need it because that's part of the problem of streaming assets

            jpegDecomp.SetPixels32(colorsDecompressed);
            jpegDecomp.Apply();

            Onyx.SingletonBehavior<StreamTileManager>.Instance.compressionStats.jpegTime += (Time.realtimeSinceStartup - jpegStart);

            // Compress
            float dxtStart = Time.realtimeSinceStartup;
            jpegDecomp.Compress(false);
            Onyx.SingletonBehavior<StreamTileManager>.Instance.compressionStats.dxtTime += (Time.realtimeSinceStartup - dxtStart);

            // Uses the same accounting as the colour path: the bytes of both JPEGs, one unit per
            // pixel for dxtSize and four bytes per pixel for texMemSize.
            Onyx.SingletonBehavior<StreamTileManager>.Instance.compressionStats.jpegSize += (xBytes + yBytes);
            Onyx.SingletonBehavior<StreamTileManager>.Instance.compressionStats.dxtSize += (jpegDecomp.width * jpegDecomp.height);
            Onyx.SingletonBehavior<StreamTileManager>.Instance.compressionStats.texMemSize += (jpegDecomp.width * jpegDecomp.height * 4);

            return jpegDecomp;
        }

        /// <summary>
        /// Looks the asset up in the bundle by fileName as a TextAsset and decodes its raw bytes
        /// with LoadImage into a new texture, whose starting 2 by 2 size is replaced by the image
        /// size. A null bundle or a missing asset gives null with numBytes set to 0, which the
        /// callers' size totals rely on. Every call here passes false for markNonReadable, since
        /// the callers read the pixels back with GetPixels32.
        /// </summary>
        static Texture2D LoadJpeg(AssetBundle bundle, string filePath, string fileName, bool markNonReadable, out int numBytes)
        {
            TextAsset jpeg = null;
            if (null != bundle)
            {
                jpeg = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
            }

            if (null != jpeg)
            {
                Texture2D decompressed = new Texture2D(2, 2);
                decompressed.name = "DecompressedStreamTile";
                decompressed.LoadImage(jpeg.bytes, markNonReadable);

                numBytes = jpeg.bytes.Length;

                return decompressed;
            }

            numBytes = 0;
            return null;
        }

        /// <summary>
        /// Suffixes appended to fileName to form the asset name of each part of a tile; for
        /// example, a tile named t0 has parts t0_RGB.bytes and t0_A.bytes.
        /// </summary>
        static readonly string postFixRGB = "_RGB.bytes";
        static readonly string postFixA = "_A.bytes";
        static readonly string postFixX = "_X.bytes";
        static readonly string postFixY = "_Y.bytes";
    }
}
