using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill.Transforms
{
	/// <summary>
	/// Represents the Blur mode.
	/// </summary>
	public enum BlurType : int
	{
		/// <summary>
		/// Produces a high-quality blur.
		/// </summary>
		Gaussian = 0,
		/// <summary>
		/// Produces a faster blur.
		/// </summary>
		Fast = 1,
	}

	/// <summary>
	/// Represents a direction.
	/// </summary>
	public enum Direction : int
	{
		/// <summary>
		/// Direction along the positive X-axis and zero offset to Y-axis. 
		/// </summary>
		Right = 6,
		/// <summary>
		/// Direction along the negative X-axis and zero offset to Y-axis.
		/// </summary>
		Left = 2,
		/// <summary>
		/// Direction along the positive Y-axis and zero offset to X-axis.
		/// </summary>
		Down = 4,
		/// <summary>
		/// Direction along the negative Y-axis and zero offset to X-axis.
		/// </summary>
		Up = 0,
		/// <summary>
		/// Direction along the positive X-axis and Y-axis.
		/// </summary>
		UpRight = 7,
		/// <summary>
		/// Direction along the positive X-axis and negative Y-axis.
		/// </summary>
		DownRight = 5,
		/// <summary>
		/// Direction along the negative X-axis and positive Y-axis.
		/// </summary>
		DownLeft = 3,
		/// <summary>
		/// Direction along the negative X-axis and Y-axis.
		/// </summary>
		UpLeft = 1,
	}

	/// <summary>
	/// Represents an orientation.
	/// </summary>
	public enum Orientation : int
	{
		/// <summary>
		/// Horizontal orientation.
		/// </summary>
		Horizontal = 0,
		/// <summary>
		/// Vertival orientation.
		/// </summary>
		Vertical = 1,
	}

	/// <summary>
	/// Represents the waveform type.
	/// </summary>
	public enum WaveType : int
	{
		/// <summary>
		/// Uses a sine wave.
		/// </summary>
		Sine = 0,
		/// <summary>
		/// Uses a square wave.
		/// </summary>
		Square = 2,
		/// <summary>
		/// Uses a triangle wave.
		/// </summary>
		Triangle = 1,
		/// <summary>
		/// Uses a right saw-wave.
		/// </summary>
		RightSaw = 3,
		/// <summary>
		/// Uses a left sa-wave.
		/// </summary>
		LeftSaw = 4,
	}
}
