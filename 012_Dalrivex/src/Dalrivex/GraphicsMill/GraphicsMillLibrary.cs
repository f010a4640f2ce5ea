using System;
using System.Runtime.InteropServices;
using System.Resources;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using System.Threading;


namespace Dalrivex.GraphicsMill
{
	/// <summary>
	/// Provides global settings of the library.
	/// </summary>
	public class GlobalSettings
	{
		/// <summary>
		/// The private constructor keeps the class from being instantiated, so every setting is
		/// reached through its static members.
		/// </summary>
		private GlobalSettings()
		{
		}

		/// <summary>
		/// Gets a <see langword="Boolean"/> value indicating whether multiprocessor support is enabled.
		/// </summary>
		public static bool MultiProcessorSupport
		{
			// U1 marshals the Boolean as a single byte for interop callers, rather than the
			// default four-byte Win32 BOOL. The same attribute is used on every Boolean in these
			// interfaces.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// The result is compared with exactly 1, so any other non-zero value from the
				// native call reads as false.
				return NativeMethods.GetMultiProcessorSupport() == 1;
			}
		}

		/// <summary>
		/// Gets a <see langword="Boolean"/> value indicating whether the Adobe CMM is accessible.
		/// </summary>
		public static bool IsAdobeCmmAccessible
		{
			// Marshalled as one byte, like MultiProcessorSupport.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// This call runs only for its side effect, and its return value is ignored. It
				// must stay before the native query below, because moving it after would query
				// first. MultiProcessorSupport does not make this call.
				GraphicsMillLibraryModule.GetInstance();
				// As above, only a result of exactly 1 reports true.
				return NativeMethods.GetAdobeCmmAccessible() == 1;
			}
		}
	}

	/// <summary>
	/// Represents the bitmap change type.
	/// </summary>
	public enum BitmapChange : int
	{
		/// <summary>
		/// A custom change.
		/// </summary>
		Custom = 0,
		/// <summary>
		/// The bitmap has been loaded.
		/// </summary>
		Load = 1,
		/// <summary>
		/// The bitmap thumbnail has been loaded.
		/// </summary>
		LoadThumbnail = 2,
		/// <summary>
		/// The numeric values are explicit and in sequence from 0 to 53. Keep each existing number
		/// and give a new member the next free value (54), so values already in use keep their
		/// meaning.
		/// </summary>
		Draw = 3,
		/// <summary>
		/// The bitmap has been created.
		/// </summary>
		CreateNew = 4,
		/// <summary>
		/// The bitmap has been unloaded.
		/// </summary>
		Unload = 5,
		/// <summary>
		/// Noise has been added to the bitmap.
		/// </summary>
		AddNoise = 6,
		/// <summary>
		/// Explicit value and no summary. The number must stay unchanged, like every other member
		/// here.
		/// </summary>
		AdjustHsl = 7,
		/// <summary>
		/// Explicit value. Keep the sequence unbroken when editing nearby members.
		/// </summary>
		Blur = 8,
		/// <summary>
		/// The bitmap brightness has been changed.
		/// </summary>
		Brightness = 9,
		/// <summary>
		/// The bitmap brightness and contrast has been changed.
		/// </summary>
		BrightnessContrast = 10,
		/// <summary>
		/// The Buttonize filter has been applied.
		/// </summary>
		Buttonize = 11,
		/// <summary>
		/// The Channel Balance filter has been applied.
		/// </summary>
		ChannelBalance = 12,
		/// <summary>
		/// The bitmap color space has been converted.
		/// </summary>
		ColorSpace = 13,
		/// <summary>
		/// Explicit value. Do not renumber.
		/// </summary>
		Combine = 14,
		/// <summary>
		/// The bitmap contrast has been changed.
		/// </summary>
		Contrast = 15,
		/// <summary>
		/// The bitmap has been cropped.
		/// </summary>
		Crop = 16,
		/// <summary>
		/// The bitmap has been changed via curves.
		/// </summary>
		Curves = 17,
		/// <summary>
		/// Explicit value. Do not renumber.
		/// </summary>
		Cylindrize = 18,
		/// <summary>
		/// The Edge Detect filter has been applied.
		/// </summary>
		EdgeDetect = 19,
		/// <summary>
		/// The Emboss filter has been applied.
		/// </summary>
		Emboss = 20,
		/// <summary>
		/// The bitmap has been rotated and (or) flipped.
		/// </summary>
		RotateAndFlip = 21,
		/// <summary>
		/// Explicit value. Do not renumber.
		/// </summary>
		FloodFill = 22,
		/// <summary>
		/// Explicit value. Do not renumber.
		/// </summary>
		Glow = 23,
		/// <summary>
		/// The Maximum Filter filter has been applied.
		/// </summary>
		MaximumFilter = 24,
		/// <summary>
		/// The Median Filter filter has been applied.
		/// </summary>
		MedianFilter = 25,
		/// <summary>
		/// The Minimum Filter filter has been applied.
		/// </summary>
		MinimumFilter = 26,
		/// <summary>
		/// The Mosaic filter has been applied.
		/// </summary>
		Mosaic = 27,
		/// <summary>
		/// The Page Curl filter has been applied.
		/// </summary>
		PageCurl = 28,
		/// <summary>
		/// The bitmap has been resized.
		/// </summary>
		Resize = 29,
		/// <summary>
		/// The Rotate filter has been applied.
		/// </summary>
		Rotate = 30,
		/// <summary>
		/// The Shadow filter has been applied.
		/// </summary>
		Shadow = 31,
		/// <summary>
		/// The Sharpen filter has been applied.
		/// </summary>
		Sharpen = 32,
		/// <summary>
		/// The Solarize filter has been applied.
		/// </summary>
		Solarize = 33,
		/// <summary>
		/// The Spray filter has been applied.
		/// </summary>
		Spray = 34,
		/// <summary>
		/// Explicit value. Do not renumber.
		/// </summary>
		SwapChannels = 35,
		/// <summary>
		/// The Swirl filter has been applied.
		/// </summary>
		Swirl = 36,
		/// <summary>
		/// The Texturize filter has been applied.
		/// </summary>
		Texturize = 37,
		/// <summary>
		/// The Transparentize filter has been applied.
		/// </summary>
		Transparentize = 38,
		/// <summary>
		/// The Unsharp Mask filter has been applied.
		/// </summary>
		UnsharpMask = 39,
		/// <summary>
		/// The Waddle filter has been applied.
		/// </summary>
		Waddle = 40,
		/// <summary>
		/// The Water Drop filter has been applied.
		/// </summary>
		WaterDrop = 41,
		/// <summary>
		/// The Wave filter has been applied.
		/// </summary>
		Wave = 42,
		/// <summary>
		/// Explicit value. Do not renumber.
		/// </summary>
		ReplaceChannel = 43,
		/// <summary>
		/// Explicit value. Do not renumber.
		/// </summary>
		ImportData = 44,
		/// <summary>
		/// The bitmap has been histogram equalized.
		/// </summary>
		HistogramEqualize = 45,
		/// <summary>
		/// The 3D lut has been applied to the bitmap.
		/// </summary>
		ApplyLut = 46,
		/// <summary>
		/// The bitmap has been undone.
		/// </summary>
		Undo = 47,
		/// <summary>
		/// The bitmap has been redone.
		/// </summary>
		Redo = 48,
		/// <summary>
		/// The bitmap has been inverted.
		/// </summary>
		Invert = 49,
		/// <summary>
		/// The bitmap has been changed via Levels.
		/// </summary>
		Levels = 50,
		/// <summary>
		/// Explicit value. Do not renumber.
		/// </summary>
		ApplyMatrixTransform = 51,
		/// <summary>
		/// Explicit value. Do not renumber.
		/// </summary>
		Deserialize = 52,
		/// <summary>
		/// This is the highest value in use (53), so the next member added should take 54.
		/// </summary>
		AddAlphaChannel = 53,
	}

	/// <summary>
	/// Represents a method that handles the BitmapChanged event.
	/// </summary>
	public delegate void BitmapChangedEventHandler(object sender, BitmapChangedEventArgs e);

	/// <summary>
	/// Represents a method that handles the BitmapChanging event.
	/// </summary>
	public delegate void BitmapChangingEventHandler(object sender, BitmapChangingEventArgs e);

	/// <summary>
	/// Represents a method that handles the BitmapSaving event.
	/// </summary>
	public delegate void BitmapSavingEventHandler(object sender, BitmapSavingEventArgs e);

	/// <summary>
	/// Represents the color channel.
	/// </summary>
	public enum ColorChannel : int
	{
		/// <summary>
		/// The blue channel.
		/// </summary>
		Blue = 0,
		/// <summary>
		/// The green channel.
		/// </summary>
		Green = 1,
		/// <summary>
		/// The red channel.
		/// </summary>
		Red = 2,
		/// <summary>
		/// The alpha channel.
		/// </summary>
		Alpha = -1,
#pragma warning disable
		Black = Blue,
		/// <summary>
		/// Gray shares value 0 with Blue and Black, so it cannot be told apart from them at run
		/// time.
		/// </summary>
		Gray = Blue,
		/// <summary>
		/// Yellow equals Green (1), so it cannot be told apart from Green.
		/// </summary>
		Yellow = Green,
		/// <summary>
		/// Magenta equals Red (2), so it cannot be told apart from Red.
		/// </summary>
		Magenta = Red,
		/// <summary>
		/// Cyan is the only colour-model name with its own value (3). Alpha stays at -1, outside
		/// the 0 to 3 range.
		/// </summary>
		Cyan = 3,
#pragma warning restore
	}

	/// <summary>
	/// The delegate takes a single int and is internal, so it is not part of the public surface.
	/// </summary>
	internal delegate void EventsCallbackDelegate(int value);

	/// <summary>
	/// Represents an object that protects its resources from being accessed asynchronously.
	/// </summary>
	public interface ILockable
	{
		/// <summary>
		/// Locks the object and blocks all attempts to access its resources.
		/// </summary>
		void Lock();

		/// <summary>
		/// If the object is locked, unlocks it.
		/// </summary>
		void Unlock();

		/// <summary>
		/// Gets a <see langword="Boolean"/> value indicating whether the object is locked.
		/// </summary>
		bool Locked
		{ [return: MarshalAs(UnmanagedType.U1)] get; }

		/// <summary>
		/// Gets or sets the maximum time in milliseconds to acquire a lock on the object.
		/// </summary>
		int Timeout
		{ get; set; }
	}

	/// <summary>
	/// Allows an object to determine whether specified pixel format(s) are supported by the object.
	/// </summary>
	public interface IPixelFormatSupport
	{
		/// <summary>
		/// Gets array of pixel formats which are supported by the object. 
		/// </summary>
		PixelFormat[] SupportedPixelFormats
		{ get; }

		/// <summary>
		/// Determines whether the specified pixel format is supported.
		/// </summary>
		/// <param name="format"> The pixel format to test </param>
		/// <returns> True if the specified pixel format is supported. Otherwise, false. </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		bool IsPixelFormatSupported(PixelFormat format);
	}

	/// <summary>
	/// Defines the base classes to implement undo/redo.
	/// </summary>
	public interface IStateNavigable
	{
		/// <summary>
		/// Clears the undo history.
		/// </summary>
		void ClearUndoHistory();

		/// <summary>
		/// Clears the redo history.
		/// </summary>
		void ClearRedoHistory();

		/// <summary>
		/// Clears the undo and redo histories.
		/// </summary>
		void ClearHistory();

		/// <summary>
		/// Undoes the specified number of steps.
		/// </summary>
		/// <param name="steps"> The number of steps to undo. </param>
		void Undo(int steps);

		/// <summary>
		/// Undoes a single step.
		/// </summary>
		void Undo();

		/// <summary>
		/// Redoes the specified number of steps.
		/// </summary>
		/// <param name="steps"> The number of steps to redo. </param>
		void Redo(int steps);

		/// <summary>
		/// Redoes a single step.
		/// </summary>
		void Redo();

		/// <summary>
		/// Gets whether there are any states to redo.
		/// </summary>
		bool CanRedo
		{ [return: MarshalAs(UnmanagedType.U1)] get; }

		/// <summary>
		/// Gets whether there are any states to undo.
		/// </summary>
		bool CanUndo
		{ [return: MarshalAs(UnmanagedType.U1)] get; }

		/// <summary>
		/// Gets the number of possible undo steps.
		/// </summary>
		int UndoStepCount
		{ get; }

		/// <summary>
		/// Gets the number of possible redo steps.
		/// </summary>
		int RedoStepCount
		{ get; }

		/// <summary>
		/// Saves the state of the object.
		/// </summary>
		void SaveState();

		/// <summary>
		/// Gets or sets the maximum number of undo steps.
		/// </summary>
		int MaxUndoStepCount
		{ get; set; }

		/// <summary>
		/// Gets or sets whether undo/redo is enabled.
		/// </summary>
		bool UndoRedoEnabled
		{ [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

		/// <summary>
		/// Gets or sets whether tracking of changed states for undo/redo is enabled.
		/// </summary>
		bool UndoRedoTrackingEnabled
		{ [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

		/// <summary>
		/// Occurs when the object is about to be restored to a previous state.
		/// </summary>
		event StateRestoringEventHandler Undoing;

		/// <summary>
		/// Occurs after the object has been successfully restored to a previous state.
		/// </summary>
		event EventHandler Undone;

		/// <summary>
		/// Occurs when the object is about to be restored to the next state.
		/// </summary>
		event StateRestoringEventHandler Redoing;

		/// <summary>
		/// Occurs after the object has been successfully restored to the next state.
		/// </summary>
		event EventHandler Redone;
	}
	
	/// <summary>
	/// Defines read-only access to synchronization events.
	/// </summary>
	public interface ISyncEvents
	{
		/// <summary>
		/// Occurs when progress has changed.
		/// </summary>
		event ProgressEventHandler Progress;

		/// <summary>
		/// Occurs when the synchronization has been aborted.
		/// </summary>
		event EventHandler Aborted;

		/// <summary>
		/// Occurs when the sync handler work is paused.
		/// </summary>
		event EventHandler Paused;

		/// <summary>
		/// Occurs when the sync handler work is continued.
		/// </summary>
		event EventHandler Continued;

		/// <summary>
		/// Occurs when the job is about to begin.
		/// </summary>
		event EventHandler Starting;

		/// <summary>
		/// Occurs after the job has successfully begun.
		/// </summary>
		event EventHandler Started;

		/// <summary>
		/// Occurs after the job has been successfully finished or aborted.
		/// </summary>
		event StopEventHandler Stopped;

		/// <summary>
		/// Occurs when the job about to be finished or aborted.
		/// </summary>
		event StopEventHandler Stopping;
	}
	
	/// <summary>
	/// Defines methods and properties that allow you to manage synchronous and asynchronous execution.
	/// </summary>
	public interface ISyncHandler : ISyncEvents, ILockable, IDisposable
	{
		/// <summary>
		/// Gets a <see langword="Boolean"/> value indicating whether the operation is completed.
		/// </summary>
		bool Completed
		{ [return: MarshalAs(UnmanagedType.U1)] get; }
		
		/// <summary>
		/// Gets or sets the thread priority of the working thread.
		/// </summary>
		ThreadPriority Priority
		{ get; set; }

		/// <summary>
		/// Gets or sets the synchronization mode.
		/// </summary>
		SynchronizationMode SynchronizationMode
		{ get; set; }

		/// <summary>
		/// Gets or sets whether an additional exception will be thrown if an exception in the working thread with synchronous execution occurs.
		/// </summary>
		bool ExceptionThrowEnabled
		{ [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

		/// <summary>
		/// Cancels the operation.
		/// </summary>
		void Abort();
		
		/// <summary>
		/// Pauses the operation.
		/// </summary>
		void Pause();

		/// <summary>
		/// Resumes the operation after pause.
		/// </summary>
		void Continue();

		/// <summary>
		/// Waits until the operation is completed.
		/// </summary>
		void WaitForCompletion();
	}

	/// <summary>
	/// Defines the properties and methods that must be implemented by objects performing unit conversion.
	/// </summary>
	public interface IUnitConverter
	{
		/// <summary>
		/// Gets or sets the unit to which values in this instance of the converter are converted.
		/// </summary>
		Unit Unit
		{ get; set; }
	}

	/// <summary>
	/// Represents a method that handles the Progress event of the sync handler.
	/// </summary>
	/// <param name="sender"> The event source. </param>
	/// <param name="e"> A <see cref="ProgressEventArgs"/> instance. </param>
	public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

	/// <summary>
	/// Represents a method that handles the Undoing and Redoing events.
	/// </summary>
	/// <param name="sender"> The event source. </param>
	/// <param name="e"> A <see cref="StateRestoringEventArgs"/> instance. </param>
	public delegate void StateRestoringEventHandler(object sender, StateRestoringEventArgs e);

	/// <summary>
	/// Represents a method that handles the Stopping and Stopped events of sync job.
	/// </summary>
	/// <param name="sender"> The event source. </param>
	/// <param name="e"> A <see cref="ErrorEventArgs"/> instance. </param>
	public delegate void StopEventHandler(object sender, ErrorEventArgs e);

	/// <summary>
	/// Sepcifies the synchronization mode.
	/// </summary>
	public enum SynchronizationMode : int
	{
		/// <summary>
		/// Job will be performed synchronously in the calling thread.
		/// </summary>
		Sync = 0,
		/// <summary>
		/// Job will be performed asynchronously in a new working thread and all events will be send in the same thread.
		/// </summary>
		Async = 1,
		/// <summary>
		/// Job will be performed asynchronously in a new working thread and all events will be send in the calling thread.
		/// </summary>
		AsyncViaMessageLoop = 2,
	}
}
