using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Security.Permissions;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	/// <summary>
	/// Structures of Brush.
	/// </summary>
	public enum BrushType : int
	{
		/// <summary>
		/// Defines a brush of solid color.
		/// </summary>
		Solid = 0,
		/// <summary>
		///  Defines a hatch brush.
		/// </summary>
		Hatch = 1,
		Empty = 2,
	}
}
