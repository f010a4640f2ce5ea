/*
 * Holds the settings of a wave-distortion bitmap transform: horizontal and vertical amplitude,
 * wavelength and start phase, wave type, background color, interpolation mode and whether to
 * enlarge to fit. Each public property takes the base-class lock, reads or writes through a
 * matching internal accessor, and releases the lock in a finally block. The four float accessors
 * store straight into their fields. Setting the unit updates the base first, then passes the
 * amplitude and wavelength values back through their setters.
 */
namespace Dalrivex.GraphicsMill.Transforms
{
	public sealed partial class Wave : BitmapTransform
	{
		private float m_fHorizontalAmplitude;

		private float m_fHorizontalWavelength;

		private float m_fVerticalAmplitude;

		private float m_fVerticalWavelength;

		/// <summary>
		/// Sealed override that adds no cleanup of its own; all release work is left to the base
		/// Dispose.
		/// </summary>
		public sealed override void Dispose()
		{
			base.Dispose();
		}

		public float HorizontalAmplitude {
			get {
				// Lock is called before the try, so the finally only unlocks a lock that was
				// actually taken, and it still unlocks when the accessor throws.
				Lock();
				try {
					return _HorizontalAmplitude;
				} finally {
					Unlock();
				}
			}
			set {
				Lock();
				try {
					_HorizontalAmplitude = value;
				} finally {
					Unlock();
				}
			}
		}

		public float HorizontalWavelength {
			get {
				Lock();
				try {
					return _HorizontalWavelength;
				} finally {
					Unlock();
				}
			}
			set {
				Lock();
				try {
					_HorizontalWavelength = value;
				} finally {
					Unlock();
				}
			}
		}

		public int HorizontalStartPhase {
			get {
				Lock();
				try {
					return _HorizontalStartPhase;
				} finally {
					Unlock();
				}
			}
			set {
				Lock();
				try {
					_HorizontalStartPhase = value;
				} finally {
					Unlock();
				}
			}
		}

		public float VerticalAmplitude {
			get {
				Lock();
				try {
					return _VerticalAmplitude;
				} finally {
					Unlock();
				}
			}
			set {
				Lock();
				try {
					_VerticalAmplitude = value;
				} finally {
					Unlock();
				}
			}
		}

		public float VerticalWavelength {
			get {
				Lock();
				try {
					return _VerticalWavelength;
				} finally {
					Unlock();
				}
			}
			set {
				Lock();
				try {
					_VerticalWavelength = value;
				} finally {
					Unlock();
				}
			}
		}

		public int VerticalStartPhase {
			get {
				Lock();
				try {
					return _VerticalStartPhase;
				} finally {
					Unlock();
				}
			}
			set {
				Lock();
				try {
					_VerticalStartPhase = value;
				} finally {
					Unlock();
				}
			}
		}

		public WaveType WaveType {
			get {
				Lock();
				try {
					return _WaveType;
				} finally {
					Unlock();
				}
			}
			set {
				Lock();
				try {
					_WaveType = value;
				} finally {
					Unlock();
				}
			}
		}

		public Color BackgroundColor {
			get {
				Lock();
				try {
					return _BackgroundColor;
				} finally {
					Unlock();
				}
			}
			set {
				Lock();
				try {
					// The internal setter throws ArgumentNullException on null; the finally still
					// releases the lock, and the previous color stays in place.
					_BackgroundColor = value;
				} finally {
					Unlock();
				}
			}
		}

		public InterpolationMode InterpolationMode {
			get {
				Lock();
				try {
					return _InterpolationMode;
				} finally {
					Unlock();
				}
			}
			set {
				Lock();
				try {
					_InterpolationMode = value;
				} finally {
					Unlock();
				}
			}
		}

		public bool EnlargeToFit {
			get {
				Lock();
				try {
					return _EnlargeToFit;
				} finally {
					Unlock();
				}
			}
			set {
				Lock();
				try {
					_EnlargeToFit = value;
				} finally {
					Unlock();
				}
			}
		}

		/// <summary>
		/// Unlike the public properties, this setter takes no lock.
		/// </summary>
		internal Unit _Unit {
			set {
				base._Unit = value;
				// These write-backs run only after base._Unit has been given the new value.
				_HorizontalAmplitude = m_fHorizontalAmplitude;
				_HorizontalWavelength = m_fHorizontalWavelength;
				_VerticalAmplitude = m_fVerticalAmplitude;
				_VerticalWavelength = m_fVerticalWavelength;
			}
		}

		internal float _HorizontalAmplitude { get => m_fHorizontalAmplitude; set => m_fHorizontalAmplitude = value; }

		internal float _HorizontalWavelength { get => m_fHorizontalWavelength; set => m_fHorizontalWavelength = value; }

		internal float _VerticalAmplitude { get => m_fVerticalAmplitude; set => m_fVerticalAmplitude = value; }

		internal float _VerticalWavelength { get => m_fVerticalWavelength; set => m_fVerticalWavelength = value; }

		/// <summary>
		/// The only accessor here that validates its input, rejecting null before the field is
		/// overwritten.
		/// </summary>
		internal Color _BackgroundColor {
			get => m_pBackgroundColor;
			set {
				if (value == null) {
					throw new System.ArgumentNullException("backgroundColor");
				}
				m_pBackgroundColor = value;
			}
		}
	}
}
