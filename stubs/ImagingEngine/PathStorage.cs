// Stand-in for the native imaging engine, which is not served: vector path storage held as a managed list of commands.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

// The path metadata block stays internal to the wrapper, so its namespace is not seen by the wrapper's callers.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Dalrivex.GraphicsMill")]

namespace ImagingFramework
{
	/// <summary>The kind of a path command.</summary>
	public enum PathCommandType
	{
		MoveTo = 1,
		LineTo = 2,
		Quadratic = 3,
		Cubic = 4,
		Close = 5
	}

	/// <summary>A command of a path with its points: the end point, then the control points.</summary>
	public struct PathCommand
	{
		public PathCommandType Type;
		public double X, Y, C1X, C1Y, C2X, C2Y;
	}

	/// <summary>The managed side of a path block.</summary>
	public sealed class PathData
	{
		public readonly List<PathCommand> Commands = new List<PathCommand>();

		/// <summary>Gets the number of vertices: one per move or line, two per quadratic, three per cubic curve.</summary>
		public int PointCount
		{
			get
			{
				int count = 0;
				foreach (PathCommand c in Commands)
					count += c.Type == PathCommandType.Cubic ? 3 : c.Type == PathCommandType.Quadratic ? 2 : c.Type == PathCommandType.Close ? 0 : 1;
				return count;
			}
		}

		/// <summary>Gets the area enclosed by the outline of the vertices (control points taken as vertices).</summary>
		public double Area()
		{
			double area = 0, startX = 0, startY = 0, lastX = 0, lastY = 0;
			foreach (PathCommand c in Commands)
			{
				if (c.Type == PathCommandType.MoveTo)
				{
					area += lastX * startY - startX * lastY;
					startX = lastX = c.X;
					startY = lastY = c.Y;
					continue;
				}
				if (c.Type == PathCommandType.Close)
					continue;
				area += lastX * c.Y - c.X * lastY;
				lastX = c.X;
				lastY = c.Y;
			}
			area += lastX * startY - startX * lastY;
			return Math.Abs(area) / 2;
		}
	}

	public static unsafe class Paths
	{
		public static PathData Get(void* block)
		{
			return Blocks.Get<PathData>(block) ?? throw new ObjectDisposedException("Path");
		}
	}
}

namespace agg
{
	/// <summary>The path storage of the renderer; the block holds the managed command list.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public unsafe struct path_storage
	{
		private IntPtr _handle;

		private ImagingFramework.PathData Data
		{
			get { return (ImagingFramework.PathData)GCHandle.FromIntPtr(_handle).Target; }
		}

		private void Add(ImagingFramework.PathCommandType type, double x, double y, double c1x = 0, double c1y = 0, double c2x = 0, double c2y = 0)
		{
			Data.Commands.Add(new ImagingFramework.PathCommand { Type = type, X = x, Y = y, C1X = c1x, C1Y = c1y, C2X = c2x, C2Y = c2y });
		}

		public void MoveToD(double x, double y) { Add(ImagingFramework.PathCommandType.MoveTo, x, y); }

		public void LineToD(double x, double y) { Add(ImagingFramework.PathCommandType.LineTo, x, y); }

		/// <summary>Adds a cubic curve: two control points and the end point.</summary>
		public void CubicCurveFromIfwToIfw2(float c1x, float c1y, float c2x, float c2y, float x, float y) { Add(ImagingFramework.PathCommandType.Cubic, x, y, c1x, c1y, c2x, c2y); }

		/// <summary>Adds a quadratic curve: one control point and the end point.</summary>
		public void QuadraticCurveFromIfwToIfw2(float cx, float cy, float x, float y) { Add(ImagingFramework.PathCommandType.Quadratic, x, y, cx, cy); }

		public void CloseFigure(int flags) { Add(ImagingFramework.PathCommandType.Close, 0, 0); }

		public void AddPath(path_storage* other, int pathId)
		{
			Data.Commands.AddRange(other->Data.Commands);
		}

		public void PathClear() { Data.Commands.Clear(); }

		public uint TotalSegments
		{
			get { return (uint)Data.Commands.Count; }
		}

		/// <summary>Reverses the order of the vertices of each figure.</summary>
		public void Invert(int flags)
		{
			Data.Commands.Reverse();
		}
	}
}

namespace TextWhizz
{
	public enum PathFillRule
	{
		NON_ZERO_IFW = 0,
		EVEN_ODD_IFW = 1
	}

	public enum PathJoinType
	{
		PATH_JOIN_MITER = 0,
		PATH_JOIN_ROUND = 1,
		PATH_JOIN_BEVEL = 2
	}

	public static class globalFunctions
	{
		public static void setMinAreaThreshold(float delta, float miterLimit, float arcTolerance)
		{
		}
	}

	/// <summary>A path of the text engine; it shares its block layout with the path storage.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public unsafe struct Path
	{
		private IntPtr _handle;

		private ImagingFramework.PathData Data
		{
			get { return (ImagingFramework.PathData)GCHandle.FromIntPtr(_handle).Target; }
		}

		public agg.path_storage* GetPathStorage()
		{
			fixed (Path* self = &this)
				return (agg.path_storage*)self;
		}

		/// <summary>Gets whether the path is one axis-aligned rectangle.</summary>
		public bool isRectangle(double tolerance)
		{
			List<ImagingFramework.PathCommand> c = Data.Commands.FindAll(x => x.Type != ImagingFramework.PathCommandType.Close);
			if (c.Count < 4 || c.Count > 5 || c[0].Type != ImagingFramework.PathCommandType.MoveTo)
				return false;
			for (int i = 1; i < c.Count; i++)
			{
				if (c[i].Type != ImagingFramework.PathCommandType.LineTo)
					return false;
				bool horizontal = Math.Abs(c[i].Y - c[i - 1].Y) <= tolerance, vertical = Math.Abs(c[i].X - c[i - 1].X) <= tolerance;
				if (!horizontal && !vertical)
					return false;
			}
			return true;
		}

		public double getArea(PathFillRule rule)
		{
			return Data.Area();
		}

		public void offsetContour(float delta, double miterLimit, double arcTolerance)
		{
			throw new NotSupportedException("The imaging engine stand-in cannot offset path contours.");
		}

		public void inflate(float delta, PathJoinType joinType, float miterLimit, float arcTolerance, PathFillRule rule)
		{
			throw new NotSupportedException("The imaging engine stand-in cannot inflate paths.");
		}
	}
}

namespace NativeLayouts
{
	/// <summary>A path block of the engine, holding the managed command list.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public unsafe struct NativePath
	{
		private IntPtr _handle;

		/// <summary>Creates a path block, copying the commands of the source when one is given.</summary>
		public static NativePath* Create(NativePath* source)
		{
			NativePath* p = (NativePath*)ImagingFramework.Blocks.Allocate(8);
			ImagingFramework.PathData data = new ImagingFramework.PathData();
			if (source != null)
				data.Commands.AddRange(ImagingFramework.Paths.Get(source).Commands);
			ImagingFramework.Blocks.Set(p, data);
			return p;
		}

		public static NativePath* Create(TextWhizz.Path* source)
		{
			return Create((NativePath*)source);
		}

		public static void Destroy(NativePath* path)
		{
			ImagingFramework.Blocks.Release(path);
			ImagingFramework.Blocks.Free(path);
		}

		public bool HasPath()
		{
			return _handle != IntPtr.Zero;
		}

		public TextWhizz.Path* GetPath()
		{
			fixed (NativePath* self = &this)
				return (TextWhizz.Path*)self;
		}
	}
}

namespace Dalrivex.Graphics.Internal
{
	internal static unsafe class Meta
	{
		public static uint ifwPathGetPointCount(agg.path_storage* path)
		{
			return (uint)ImagingFramework.Paths.Get(path).PointCount;
		}
	}
}

namespace Dalrivex.Pinvokes
{
	/// <summary>Identifies the path engine's interface version.</summary>
	public static class PathEngine
	{
		public const int Version = 1;
	}
}

namespace ImagingFramework.Drawing
{
	/// <summary>The drawing surface block of the engine.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct Graphics { private IntPtr _handle; }
}
