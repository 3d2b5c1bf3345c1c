/*
 * Stores a polyline as an ordered list of vertex indices and hands it out as consecutive index
 * pairs, each held in a CmLineSegment. Strips are filled vertex by vertex through AddVertex, from
 * a collection, or by the static factories, which build evenly stepped index runs or pick entries
 * from an index array.
 */
using System.Collections.Generic;
using System;
using System.Reflection;

namespace SelviZa.CycloneModel.GeomFacet
{
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public struct CmLineSegment
	{
		public int Vertex1;
		public int Vertex2;

		public CmLineSegment(int v1, int v2)
		{
			Vertex1 = v1; Vertex2 = v2;
		}
		public int Vertex(int index)
		{
			// Any index other than 0 returns Vertex2.
			return (index == 0) ? Vertex1 : Vertex2;
		}
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class CmLineStrip
	{
		private readonly List<int> _StripVertices;

		/// <summary>
		/// A strip of n vertices has n-1 lines; an empty strip gives -1, for which GetLines yields
		/// nothing.
		/// </summary>
		public int LineCount { get { return _StripVertices.Count - 1; } }

		public int this[int index] { get { return _StripVertices[index]; } }

		public IEnumerable<CmLineSegment> GetLines()
		{
			// Neighbouring lines share a vertex, so vertices 4, 5, 6 give (4,5) and (5,6).
			for (int lineCount = LineCount, segment = 0; segment < lineCount; segment++)
			{
				yield return new CmLineSegment(this[segment], this[segment + 1]);
			}
		}

		public CmLineStrip(int length)
		{
			_StripVertices = new List<int>(length);
		}

		public CmLineStrip(ICollection<int> vertices)
		{
			_StripVertices = new List<int>(vertices.Count);
			foreach (int vertex in vertices)
				_StripVertices.Add(vertex);
		}

		public void AddVertex(int vertex) { _StripVertices.Add(vertex); }

		public static CmLineStrip CreateLineStrip(int start, int count)
		{
			CmLineStrip lineStrip = new CmLineStrip(count);
			int end = start + count;

			for (int index = start; index < end; index++)
				lineStrip.AddVertex(index);

			return lineStrip;
		}

		public static CmLineStrip CreateLineStrip(int start, int count, int inc)
		{
			CmLineStrip lineStrip = new CmLineStrip(count);
			// Example: start 10, count 3, inc -2 give end 4 and vertices 10, 8, 6; with inc 0, end
			// equals start and no vertex is added.
			int end = start + count * inc;
			if (inc > 0)
			{
				for (int index = start; index < end; index += inc)
					lineStrip.AddVertex(index);
			}
			else
			{
				for (int index = start; index > end; index += inc)
					lineStrip.AddVertex(index);
			}
			return lineStrip;
		}

		public static CmLineStrip CreateLineStrip(int[] stripIdx, int start, int end, int inc)
		{
			// count only sizes the list; entries are taken from stripIdx[start] up to but not
			// including stripIdx[end], e.g. start 0, end 6, inc 2 picks entries 0, 2 and 4.
			int count = (end - start) / inc;
			CmLineStrip lineStrip = new CmLineStrip(count);
			if (inc > 0)
			{
				for (int index = start; index < end; index += inc)
					lineStrip.AddVertex(stripIdx[index]);
			}
			else
			{
				for (int index = start; index > end; index += inc)
					lineStrip.AddVertex(stripIdx[index]);
			}
			return lineStrip;
		}
	}
}
