/*
 * Resamples an image onto a smaller grid, tests each sample with a caller-supplied predicate,
 * labels each 4-connected region of passing samples by breadth-first flood fill, and returns a new
 * texture coloured by label. MarchImageEdge drives the whole path. It samples the source, calls
 * Flood once per cell with the next free label, and recolours every cell from the label buffer. It
 * then searches each label for a boundary cell and steps between neighbours using the eight-entry
 * table in DirectionToVector. Flood works through the static s_floodQueue and always drains it
 * before returning.
 */
using Game;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    [Obsolete("This class was not fully implemented.")]
    public static class MarchingSquares
    {
        /// <summary>
        /// Work queue for Flood, shared by every call; because each Flood call runs until it is
        /// empty, the next call starts with nothing left over.
        /// </summary>
        private static Queue<int> s_floodQueue = new Queue<int>();

        /// <summary>
        /// Integer 2D offset that compares by its coordinates rather than by reference; GetHashCode
        /// mixes them as x + 13y, so (2,1) hashes to 15.
        /// </summary>
        private class IntVector2
        {
            public int x, y;
            public IntVector2() { x = y = 0; }
            public IntVector2(int x, int y) { this.x = x; this.y = y; }

            public static bool operator ==(IntVector2 a, IntVector2 b) => a.x == b.x && a.y == b.y;
            public static bool operator !=(IntVector2 a, IntVector2 b) => a.x != b.x || a.y != b.y;

            public override bool Equals(object obj)
            {
                if (obj is IntVector2) return x == ((IntVector2)obj).x && y == ((IntVector2)obj).y;
                else return false;
            }
            public override int GetHashCode()
            {
                return x + (y * 13);
            }
        }

        /// <summary>
        /// downres scales both sides of the grid, so a 200x100 image with downres 0.5 gives a
        /// 100x50 grid; thresholdFunction decides which grid cells count as filled.
        /// </summary>
        public static Texture2D MarchImageEdge(Texture2D image, float downres, Func<Color, bool> thresholdFunction)
        {
            if (downres < 0 || downres > 1) throw new ArgumentException("Must be between 0.0 and 1.0 inclusive.", nameof(downres));

            // The cast truncates, so 0.33 of a 100-pixel side gives 33 cells.
            int width = (int)(image.width * downres);
            int height = (int)(image.height * downres);
            Color[] basePixels = new Color[width * height];
            for (int i = 0; i < width; ++i)
            {
                for(int j = 0; j < height; ++j)
                {
                    // Samples at normalized coordinates, so cell i covers i/width of the source;
                    // cells are stored row-major with index i + j*width, the layout GetIndex and
                    // Flood also use.
                    basePixels[i + (j * width)] = image.GetPixelBilinear((float)i / width, (float)j / height);
                }
            }

            List<Vector3> lines = new List<Vector3>();
            bool[] values = new bool[basePixels.Length];
            int valueCount = 0;
            int inverseValueCount = 0;
            for (int i = 0; i < basePixels.Length; ++i)
            {
                values[i] = thresholdFunction(basePixels[i]);
                if (values[i])
                {
                    ++valueCount;
                }
                else
                {
                    ++inverseValueCount;
                }
            }

            // Labels start at 1 because 0 in floodBuffer means a cell that has not been filled,
            // and cells failing the threshold keep 0 for good.
            int flood = 1;
            int[] floodBuffer = new int[values.Length];
            for (int i = 0; i < floodBuffer.Length; ++i)
            {
                // Flood returns true only when it labelled at least one new cell, so the label
                // advances once per newly found region; with two separate blobs the labels are 1
                // and 2 and flood ends at 3.
                if (Flood(flood, i, width, height, floodBuffer, values))
                {
                    ++flood;
                }
            }

            // Unfilled cells become blue, labels 1 to 4 each get their own colour, and every label
            // from 5 upward shares yellow.
            for(int i = 0; i < floodBuffer.Length; ++i)
            {
                int val = floodBuffer[i];
                if (val == 0)
                {
                    basePixels[i] = Color.blue;
                }
                else if (val == 1)
                {
                    basePixels[i] = Color.cyan;
                }
                else if (val == 2)
                {
                    basePixels[i] = Color.green;
                }
                else if (val == 3)
                {
                    basePixels[i] = Color.magenta;
                }
                else if (val == 4)
                {
                    basePixels[i] = Color.red;
                }
                else
                {
                    basePixels[i] = Color.yellow;
                }
            }

            // flood is now one past the highest label, so f covers 0 and every region label; for
            // each, the code looks for a cell with that label that has a same-labelled neighbour
            // where at least one of the two directions beside that neighbour leaves the label.
            for(int f = 0; f < flood; ++f)
            {
                int start = 0;
                int x = 0, y = 0;
                IntVector2 direction = new IntVector2();
                int dirVal = -1;
                while (true)
                {
                    // Empty-bodied loop: moves start forward to the next cell carrying label f.
                    for (; start < floodBuffer.Length && floodBuffer[start] != f; ++start);
                    if (start >= floodBuffer.Length)
                    {
                        break;
                    }
                    x = start % width;
                    y = start / width;

                    direction = new IntVector2();
                    // -1 marks that no edge direction has been found from this cell yet.
                    dirVal = -1;
                    for (int i = 0; i < 8; ++i)
                    {
                        IntVector2 dir2 = DirectionToVector(i);
                        IntVector2 dirpo = DirectionToVector((i + 1) % 8);
                        IntVector2 dirmo = DirectionToVector((i + 7) % 8);
                        if (LabelAt(floodBuffer, x + dir2.x, y + dir2.y, width, height) == f)
                        {
                            if (LabelAt(floodBuffer, x + dirpo.x, y + dirpo.y, width, height) != f ||
                                LabelAt(floodBuffer, x + dirmo.x, y + dirmo.y, width, height) != f)
                            {
                                direction = dir2;
                                dirVal = i;
                                break;
                            }
                        }
                    }
                    if (dirVal != -1)
                    {
                        break;
                    }

                    // No edge neighbour here, so the search resumes from the next cell.
                    ++start;
                }

                if (dirVal == -1)
                {
                    continue;
                }

                int originalX = x;
                int originalY = y;

                lines.Add(new Vector3(x, y));

                while (x != originalX && y != originalY)
                {
                    x += direction.x;
                    y += direction.y;

                    // Tries the current heading first, then each following entry of the direction
                    // table; if all eight fail, nextDirVal stays -1 and an exception ends the
                    // trace.
                    int nextDirVal = -1;
                    int currentDir = dirVal;
                    while (true)
                    {
                        IntVector2 dir2 = DirectionToVector(currentDir);
                        IntVector2 dirpo = DirectionToVector((currentDir + 1) % 8);
                        IntVector2 dirmo = DirectionToVector((currentDir + 7) % 8);

                        if (floodBuffer[GetIndex(x + dir2.x, y + dir2.y, width)] == f)
                        {
                            if (floodBuffer[GetIndex(x + dirpo.x, y + dirpo.y, width)] != f ||
                                floodBuffer[GetIndex(x + dirmo.x, y + dirmo.y, width)] != f)
                            {
                                nextDirVal = currentDir;
                                break;
                            }
                        }

                        currentDir = (currentDir + 1) % 8;
                        if (currentDir == dirVal)
                        {
                            break;
                        }
                    }

                    if (nextDirVal == -1)
                    {
                        throw new InvalidOperationException();
                    }
                    // A point is added only where the heading changes, so straight runs add no
                    // intermediate points.
                    if (nextDirVal != dirVal)
                    {
                        lines.Add(new Vector3(x, y));
                    }
                }
            }

            // Holds the region colours; SetPixels reads the array row by row from the bottom row
            // up, matching the i + j*width layout, and Apply uploads the pixels.
            Texture2D result = new Texture2D(width, height);
            result.name = "GeneratedEdgeDetection";
            result.SetPixels(basePixels);
            result.Apply();
            return result;
        }

        /// <summary>
        /// Row-major index with no bounds check; (3,2) in a grid of width 10 gives 23.
        /// </summary>
        private static int GetIndex(int x, int y, int width)
        {
            return x + (y * width);
        }

        private static int LabelAt(int[] buffer, int x, int y, int width, int height)
        {
            if (x < 0 || x >= width || y < 0 || y >= height) return -1;
            return buffer[GetIndex(x, y, width)];
        }
        
        /// <summary>
        /// Maps the signs of an offset to a direction number following the diagram below; a zero
        /// offset has no direction and throws.
        /// </summary>
        private static int VectorToDirection(IntVector2 direction)
        {
            //
            //5 6 7
            //4   0
            //3 2 1
            //
            if (direction.x < 0)
            {
                if (direction.y < 0)
                {
                    return 7;
                }
                else if (direction.y > 0)
                {
                    return 5;
                }
                else
                {
                    return 6;
                }
            }
            else if (direction.x > 0)
            {
                if (direction.y < 0)
                {
                    return 1;
                }
                else if (direction.y > 0)
                {
                    return 3;
                }
                else
                {
                    return 2;
                }
            }
            else
            {
                if (direction.y < 0)
                {
                    return 0;
                }
                else if (direction.y > 0)
                {
                    return 4;
                }
                else
                {
                    throw new ArgumentException();
                }
            }
        }

        /// <summary>
        /// Turns a direction number 0 to 7 into a unit offset, ordered so that n+1 and n+7 (mod 8)
        /// are the two neighbours on either side of n; other numbers throw.
        /// </summary>
        private static IntVector2 DirectionToVector(int direction)
        {
            //
            //7 6 5
            //0   4
            //1 2 3
            //
            switch (direction)
            {
                case 0:
                    return new IntVector2(0, -1);
                case 1:
                    return new IntVector2(1, -1);
                case 2:
                    return new IntVector2(1, 0);
                case 3:
                    return new IntVector2(1, 1);
                case 4:
                    return new IntVector2(0, 1);
                case 5:
                    return new IntVector2(-1, 1);
                case 6:
                    return new IntVector2(-1, 0);
                case 7:
                    return new IntVector2(-1, -1);
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Breadth-first fill from at: every dequeued cell that passes the threshold and is still 0
        /// gets floodValue and queues its in-bounds left, right, upper and lower neighbours.
        /// Regions are therefore 4-connected, and cells touching only diagonally stay separate.
        /// </summary>
        private static bool Flood(int floodValue, int at, int width, int height, int[] floodIntoBuffer, bool[] floodBasedOn)
        {
            bool filled = false;
            s_floodQueue.Enqueue(at);
            while(s_floodQueue.Count > 0)
            {
                at = s_floodQueue.Dequeue();
                // A cell can be queued several times; this check turns repeats and cells that are
                // already labelled into no-ops.
                if(floodBasedOn[at] && floodIntoBuffer[at] == 0)
                {
                    filled = true;
                    floodIntoBuffer[at] = floodValue;

                    int x = at % width;
                    int y = at / width;

                    // The x checks keep the fill from wrapping across rows; without x - 1 >= 0,
                    // the first cell of row 2 would reach the last cell of row 1.
                    int t = x - 1 + y * width;
                    if (x - 1 >= 0) s_floodQueue.Enqueue(t);
                    t = x + 1 + y * width;
                    if (x + 1 < width) s_floodQueue.Enqueue(t);
                    t = x + ((y - 1) * width);
                    if (y - 1 >= 0) s_floodQueue.Enqueue(t);
                    t = x + ((y + 1) * width);
                    if (y + 1 < height) s_floodQueue.Enqueue(t);
                }
            }
            return filled;
        }
    }
}
