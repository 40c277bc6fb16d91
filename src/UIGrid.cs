/*
 * Places a transform's children on a grid of fixed-size cells by writing their local positions.
 * Children can be sorted by name, reversed, or have inactive ones skipped. Each late update
 * compares the active child count with the last one seen and, when it changes, marks the layout
 * dirty for position. Reposition counts the children, derives the columns and rows, computes
 * alignment biases and then places each child cell by cell.
 */
using UnityEngine;
using Onyx;
using System.Collections.Generic;
using Game.UI;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/Interaction/Grid")]
public class UIGrid : UILayoutComponent
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Alignment
	{
		Positive,
		Center,
		Negative,
	}

	public Arrangement arrangement;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>
	/// Cells per line before wrapping; 0 never wraps, so every child stays on one line.
	/// </summary>
	public int maxPerLine = 0;
	public bool sorted = false;
	public bool invert = false;
	public bool hideInactive = true;
	public bool disableX = false;
	public bool disableY = false;
	public Alignment horizontalAlignment = Alignment.Negative;
	public Alignment verticalAlignment = Alignment.Negative;

	private int childCount;
	private int mOldChildCount = 0;

	public int ChildCount { get { return this.childCount; } }

	protected override void OnyxLateUpdate()
	{
		base.OnyxLateUpdate();
		int activeChildCount = Onyx.HierarchyUtility.CountActiveChildren(this.transform);
		if (activeChildCount != this.mOldChildCount) {
			this.mOldChildCount = activeChildCount;
			IUILayoutExtender.SetDirty(this, 0, DependencyTypeFlags.Position);
		}
	}

	/// <summary>
	/// Cached so sorting reuses one delegate instead of converting the method group on every call.
	/// </summary>
	private static System.Comparison<Transform> mComparison;

	/// <summary>
	/// Uses culture-sensitive comparison, so "Item10" sorts before "Item2".
	/// </summary>
	public static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }

	/// <summary>
	/// Shifts the first cell back by half a span for Center, by the whole span for Positive, and
	/// not at all for Negative.
	/// </summary>
	public static float GetAlignmentOffset(Alignment alignment, float size)
	{
		if (alignment == Alignment.Center) return -size * 0.5f;
		else if (alignment == Alignment.Positive) return -size;
		return 0f;
	}

	public override void Reposition()
	{
		var t = this.transform;
		int x = 0;
		int y = 0;
		this.childCount = 0;
		// 1. child count
		if(this.hideInactive) {
			for(var i = 0; i < this.transform.childCount; ++i) {
				if(this.transform.GetChild(i).gameObject.activeSelf) childCount++;
			}
		} else {
			this.childCount = this.transform.childCount;
		}
		
		int lineCount, perLineCount;
		if (maxPerLine == 0)
		{
			lineCount = this.childCount;
			perLineCount = 1;
		}
		else
		{
			// Despite the names, lineCount holds cells per line and perLineCount the number of
			// lines; for example, 7 children with maxPerLine 3 give 3 and ceil(7/3) = 3.
			lineCount = Mathf.Min(this.childCount, maxPerLine);
			perLineCount = Mathf.CeilToInt(childCount / (float)maxPerLine);
		}

		// 2. vertical, swap
		bool vertical = arrangement == Arrangement.Vertical;
		// After this swap, lineCount is always the column count and perLineCount the row count.
		if(vertical) {
			int temp = lineCount;
			lineCount = perLineCount;
			perLineCount = temp;
		}

		// 3. alignment bias
		float fhBias = -GetAlignmentOffset(horizontalAlignment, (lineCount - 1f) * cellWidth); 
		// This takes the opposite sign because rows go downward: Positive puts the grid above the
		// origin and Negative below it.
		float fvBias = GetAlignmentOffset(verticalAlignment, (perLineCount - 1f) * cellHeight); 
		
		if (sorted) {
			List<Transform> list = new List<Transform>();

			for (int i = 0; i < t.childCount; ++i) {
				Transform c = t.GetChild(i);
				if (c) {						
					if (hideInactive == false || NGUITools.GetActive(c.gameObject)) {
						list.Add(c);
					}
				}
			}
		
			if (mComparison == null) mComparison = SortByName;
			list.Sort(mComparison);
		
			if (invert) list.Reverse();

			for (int i = 0, imax = list.Count; i < imax; ++i) {
				Transform trans = list[i];
				// Add 修正當有子物件處於非作用狀態而篩選卻又設定hideInactive時導致的重排異常
				if(!NGUITools.GetActive(trans.gameObject) && hideInactive) continue;

				// Add 固定使用local z軸而非用uicommon.setz 
				float z = trans.localPosition.z;
				// Horizontal fills x along a row, then moves down; vertical fills down a column,
				// then moves right.
				trans.localPosition = arrangement == Arrangement.Horizontal ?
					new Vector3(this.disableX ? trans.localPosition.x : (cellWidth * x) - fhBias, this.disableY ? trans.localPosition.y : (-cellHeight * y) - fvBias, z) :
					new Vector3(this.disableX ? trans.localPosition.x : (cellWidth * y) - fhBias, this.disableY ? trans.localPosition.y : (-cellHeight * x) - fvBias, z);

				// x counts only placed children, so skipped inactive ones leave no gaps.
				if (++x >= maxPerLine && maxPerLine > 0) {
					x = 0;
					++y;
				}
			}
		} else {
			for (int i = 0; i < t.childCount; ++i) {
				// Invert walks the children from last to first.
				Transform trans = t.GetChild((!this.invert) ? i : t.childCount - i - 1);
				// Add 修正當有子物件處於非作用狀態而篩選卻又設定hideInactive時導致的重排異常
				if(!trans.gameObject.activeSelf && hideInactive) continue;

				// Add 固定使用local z軸而非用uicommon.setz 
				float z = trans.localPosition.z;
				trans.localPosition = arrangement == Arrangement.Horizontal ?
					new Vector3(this.disableX ? trans.localPosition.x : (cellWidth * x) - fhBias, this.disableY ? trans.localPosition.y : (-cellHeight * y) - fvBias , z) :
					new Vector3(this.disableX ? trans.localPosition.x : (cellWidth * y) - fhBias, this.disableY ? trans.localPosition.y : (-cellHeight * x) - fvBias, z);

				if (++x >= maxPerLine && maxPerLine > 0) {
					x = 0;
					++y;
				}
			}
		}
	}
}
