/*
 * Splits a 2D polygon into triangles by ear clipping and returns vertex indices into the original
 * point list. Triangulate first puts the vertices in counterclockwise order using the signed area.
 * It then keeps asking Snip whether three consecutive remaining vertices form a convex ear with no
 * other remaining vertex inside; each ear found is emitted and its middle vertex is dropped.
 */
using System.Collections.Generic;
using UnityEngine;

public class Triangulator
{
	private List<Vector2> m_points = new List<Vector2>();
	
	public Triangulator(IList<Vector2> points)
	{
		// Copies the points, so later changes to the caller's list do not affect triangulation.
		m_points = new List<Vector2>(points);
	}
	
	public int[] Triangulate()
	{
		List<int> triangleIndices = new List<int>();
		int count = m_points.Count;
		// Fewer than 3 points gives an empty array.
		if (count < 3)
		{
			return triangleIndices.ToArray();
		}
		int[] vertexOrder = new int[count];
		// A positive shoelace area means counterclockwise order, which Snip's convexity test
		// needs; otherwise the order is reversed.
		if (Area() > 0f)
		{
			for (int i = 0; i < count; i++)
			{
				vertexOrder[i] = i;
			}
		}
		else
		{
			for (int j = 0; j < count; j++)
			{
				vertexOrder[j] = count - 1 - j;
			}
		}
		int remainingCount = count;
		// Allows two passes over the remaining vertices without finding an ear, then gives up and
		// returns the triangles found so far.
		int attemptsLeft = 2 * remainingCount;
		int triangleCount = 0;
		int middleVertex = remainingCount - 1;
		while (remainingCount > 2)
		{
			if (attemptsLeft-- <= 0)
			{
				return triangleIndices.ToArray();
			}
			// Picks three consecutive slots, wrapping to 0; with 4 vertices the first try is slots
			// 3, 0 and 1.
			int previousVertex = middleVertex;
			if (remainingCount <= previousVertex)
			{
				previousVertex = 0;
			}
			middleVertex = previousVertex + 1;
			if (remainingCount <= middleVertex)
			{
				middleVertex = 0;
			}
			int nextVertex = middleVertex + 1;
			if (remainingCount <= nextVertex)
			{
				nextVertex = 0;
			}
			if (Snip(previousVertex, middleVertex, nextVertex, remainingCount, vertexOrder))
			{
				int firstIndex = vertexOrder[previousVertex];
				int middleIndex = vertexOrder[middleVertex];
				int lastIndex = vertexOrder[nextVertex];
				triangleIndices.Add(firstIndex);
				triangleIndices.Add(middleIndex);
				triangleIndices.Add(lastIndex);
				triangleCount++;
				int writeIndex = middleVertex;
				// Shifts the later slots down by one to remove the middle vertex; a square ends
				// with 6 indices, two triangles.
				for (int k = middleVertex + 1; k < remainingCount; k++)
				{
					vertexOrder[writeIndex] = vertexOrder[k];
					writeIndex++;
				}
				remainingCount--;
				attemptsLeft = 2 * remainingCount;
			}
		}
		return triangleIndices.ToArray();
	}
	
	private float Area()
	{
		int count = m_points.Count;
		float doubledArea = 0f;
		int previousIndex = count - 1;
		int currentIndex = 0;
		while (currentIndex < count)
		{
			Vector2 previousPoint = m_points[previousIndex];
			Vector2 currentPoint = m_points[currentIndex];
			// Shoelace term. For the unit square (0,0),(1,0),(1,1),(0,1) the terms sum to 2,
			// giving area 1.
			doubledArea += previousPoint.x * currentPoint.y - currentPoint.x * previousPoint.y;
			previousIndex = currentIndex++;
		}
		return doubledArea * 0.5f;
	}
	
	private bool Snip(int u, int v, int w, int n, int[] V)
	{
		int pointIndex = 0;
		Vector2 a = m_points[V[u]];
		Vector2 b = m_points[V[v]];
		Vector2 c = m_points[V[w]];
		// Rejects the ear when the corner turns clockwise or is nearly straight, that is, when the
		// cross product is below Mathf.Epsilon.
		if (Mathf.Epsilon > (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x))
		{
			return false;
		}
		while (pointIndex < n)
		{
			int candidateIndex = pointIndex;
			if (candidateIndex == u || candidateIndex == v || candidateIndex == w)
			{
				pointIndex++;
				continue;
			}
			Vector2 p = m_points[V[pointIndex]];
			if (InsideTriangle(a, b, c, p))
			{
				return false;
			}
			pointIndex++;
		}
		return true;
	}
	
	private bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
	{
		float bcX = C.x - B.x;
		float bcY = C.y - B.y;
		float caX = A.x - C.x;
		float caY = A.y - C.y;
		float abX = B.x - A.x;
		float abY = B.y - A.y;
		float apX = P.x - A.x;
		float apY = P.y - A.y;
		float bpX = P.x - B.x;
		float bpY = P.y - B.y;
		float cpX = P.x - C.x;
		float cpY = P.y - C.y;
		float crossBcBp = bcX * bpY - bcY * bpX;
		float crossAbAp = abX * apY - abY * apX;
		float crossCaCp = caX * cpY - caY * cpX;
		// When all three edge cross products are non-negative, P lies inside or on an edge of the
		// counterclockwise triangle.
		return crossBcBp >= 0f && crossCaCp >= 0f && crossAbAp >= 0f;
	}
}
