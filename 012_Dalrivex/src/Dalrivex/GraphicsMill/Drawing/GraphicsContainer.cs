using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Collections.Generic;
using NativeLayouts;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    /// <summary>
    /// Represents a graphics container  that contains  shapes,
    /// text, and another graphics containers.
    /// </summary>
    public sealed partial class GraphicsContainer : IDisposable
    {
        /// <summary>
        /// Null once the native handle has been released; IfwGraphicsContainer and
        /// GetPreferredPixelFormat turn null into ObjectDisposedException.
        /// </summary>
        private unsafe NativeContainerHandle* _pIfwGraphicsContainer;
        private EventHandler<EventArgs> _disposed;
        private ContainerItemCollection _items;
        private bool _layerMaskApplied;

        /// <summary>
        /// Gets whether the layer mask of the layer the container was rendered from is already
        /// applied to its content.
        /// </summary>
        public bool HasLayerMaskApplied()
        {
            return _layerMaskApplied;
        }

        /// <summary>Marks the content as having the layer mask of its layer applied.</summary>
        internal void SetLayerMaskApplied(bool value)
        {
            _layerMaskApplied = value;
        }

        /// <summary>
        /// Wraps an existing native container in a freshly allocated 16-byte handle. If the
        /// allocation returns null, the handle stays null and every later native access throws
        /// ObjectDisposedException.
        /// </summary>
        internal unsafe GraphicsContainer(NativeContainerHandle* pGraphicsContainer)
        {
            _items = new ContainerItemCollection(this);
            NativeContainerHandle* handle;
            // The size 0x10 must match the size passed to Free in ReleaseNative.
            NativeContainerHandle* memory = (NativeContainerHandle*) NativeMethods.Allocate(0x10UL);

            if (memory != null) {
            handle = NativeMethods.CreateContainerHandle(memory, pGraphicsContainer);
}
 else {
            handle = null;
}
            this._pIfwGraphicsContainer = handle;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Creates a new instance of a <see cref="GraphicsContainer"/> class.
        /// </summary>
        /// <param name="imageParams">An instance of the <see cref="IImageParams"/> that contains
        ///               image information.</param>
        public GraphicsContainer(IImageParams imageParams)
        {
            _items = new ContainerItemCollection(this);
            float width;
            float height;
            float dpiX;
            float dpiY;
            dpiY = imageParams.DpiY;
            dpiX = imageParams.DpiX;
            height = imageParams.Height;
            width = imageParams.Width;

            InitNative(width,
                        height,
                        dpiX,
                        dpiY);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Same as the IImageParams constructor, with the four values passed directly.
        /// </summary>
        public GraphicsContainer(float width, float height, float dpiX, float dpiY)
        {
            _items = new ContainerItemCollection(this);
            InitNative(width, height, dpiX, dpiY);
        }

        /// <summary>
        /// Managed disposal order: Disposed subscribers run first, then native memory is released,
        /// then child items are disposed. Handlers therefore still see a container whose native
        /// accessors work.
        /// </summary>
        private void ReleaseAll()
        {
            if (_disposed != null) {
            EventArgs args = new EventArgs();
            _disposed.Invoke(this, args);
            GC.KeepAlive(this);
}
            ReleaseNative();
            ContainerItemCollection items = _items;

            if (items != null) {
            foreach (Item item in items) {
            if (item != null) {
            item.Dispose();
}
}
}
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Idempotent: the field is cleared after freeing, so a second call does nothing. It is the
        /// only cleanup done when disposing is false.
        /// </summary>
        private unsafe void ReleaseNative()
        {
            NativeContainerHandle* handle = _pIfwGraphicsContainer;

            if (handle != null) {
            // The handle is destroyed before its memory is freed, because destroying reads that
            // memory.
            NativeMethods.DestroyContainerHandle(handle);
            NativeMethods.Free(handle, 0x10UL);
            _pIfwGraphicsContainer = null;
}
        }

        /// <summary>
        /// Occurs before the GraphicsContainer is disposed.
        /// </summary>
        public event EventHandler<EventArgs> Disposed
        {
            add
            {
                _disposed = (EventHandler<EventArgs>) Delegate.Combine(_disposed, (Delegate) value);
                GC.KeepAlive(this);
            }

            remove
            {
                _disposed = (EventHandler<EventArgs>)Delegate.Remove(_disposed, (Delegate) value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Throws NullReferenceException when no handler is subscribed, unlike ReleaseAll, which
        /// checks for null first.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_Disposed(object sender, EventArgs e)
        {
            _disposed.Invoke(sender, e);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Gets the horizontal resolution, in dots per inch.
        /// </summary>
        public unsafe float DpiX
        {
            get
            {
                float dpiX = (float) NativeMethods.GetDpiX(NativeMethods.GetContainer(IfwGraphicsContainer));
                GC.KeepAlive(this);
                return dpiX;
            }
        }
        /// <summary>
        /// Gets the vertical resolution, in dots per inch.
        /// </summary>
        public unsafe float DpiY
        {
            get
            {
                float dpiY = (float) NativeMethods.GetDpiY(NativeMethods.GetContainer(IfwGraphicsContainer));
                GC.KeepAlive(this);
                return dpiY;
            }
        }

        /// <summary>
        /// Gets the collection of items associated with this GraphicsContainer instance.
        /// </summary>
        public ContainerItemCollection Items
        {
            get
            {
                // Items are loaded from the native container lazily, on first access.
                SyncItems();
                return _items;
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="Graphics"/> class
        /// for this GraphicsContainer.
        /// </summary>
        /// <returns>A new instance of the <see cref="Graphics"/> class.</returns>
        public Graphics GetGraphics()
        {
            return new Graphics(this);
        }

        /// <summary>
        /// Gets a pixel format that is best suited
        /// to the current GraphicsContainer content and drawing capabilities.
        /// </summary>
        /// <returns>A pixel format which is recommended for use for
        /// this GraphicsContainer and the current configuration.</returns>
        public unsafe PixelFormat GetPreferredPixelFormat()
        {
            // Reads the field directly and throws itself, with the same effect as
            // IfwGraphicsContainer.
            NativeContainerHandle* handle = _pIfwGraphicsContainer;

            if (handle == null) {
            throw new ObjectDisposedException("GraphicsContainer");
}
            PixelFormat pixelFormat = new PixelFormat((PixelFormatEnum) NativeMethods.GetPreferredPixelFormat(NativeMethods.GetContainer(handle)));
            GC.KeepAlive(this);
            return pixelFormat;
        }

        /// <summary>
        /// Walk through container and all nested items.
        /// </summary>
        /// <param name="callback"><see cref="Action"/> This callback will be fired for each item encountered.</param>
        public void Walk(Action<Item, ContainerItem> callback)
        {
            // Ensures native items are loaded before walking, so a container whose items were
            // never read is still traversed.
            SyncItems();
            ContainerItemExtensions.Walk(callback, null, _items);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Gets or sets opacity of this <see cref="GraphicsContainer"/> instance for compositing.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>Value is less that 0.</para>
        /// <para>-or-</para>
        /// <para>Value is greater than 1.</para>
        /// </exception>
        public unsafe float Opacity
        {
            get
            {
                float opacity = (float) NativeMethods.GetOpacity(NativeMethods.GetContainer(IfwGraphicsContainer));
                GC.KeepAlive(this);
                return opacity;
            }

            set
            {
                // Written as two negated comparisons, so NaN fails neither and is passed to the
                // native setter. Only finite values outside 0 to 1 are rejected.
                if (!(value < 0) && !(value > 1))
                {
                    NativeMethods.SetOpacity(NativeMethods.GetContainer(IfwGraphicsContainer),
                        value);
                    GC.KeepAlive(this);
                }
                else
                {
                    throw new ArgumentOutOfRangeException("Opacity");
                }
            }
        }

        internal unsafe NativeContainerHandle* IfwGraphicsContainer
        {
            get
            {
                NativeContainerHandle* handle = _pIfwGraphicsContainer;

                if (handle == null) {
                throw new ObjectDisposedException("GraphicsContainer");
}
                return handle;
            }
        }


        /// <summary>
        /// Uses _items without SyncItems, so items not yet loaded from the native container are not
        /// flushed.
        /// </summary>
        internal void Flush()
        {
            foreach (Item item in _items) {
            item.Flush();
}
GC.KeepAlive(this);
        }


        /// <summary>
        /// An empty collection is treated as "not loaded yet". A container that is truly empty
        /// therefore re-reads native state on every access.
        /// </summary>
        private void SyncItems()
        {
            if (_items.Count != 0)
            {
                GC.KeepAlive(this);
            }
            else
            {
                _items.InitFromNative();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Disposes every previous item before taking the new collection; callers must not reuse
        /// items from the old collection.
        /// </summary>
        private void ResetItems(ContainerItemCollection items)
        {
            ContainerItemCollection oldItems = _items;

            if (oldItems != null) {
            foreach (Item item in oldItems) {
            if (item != null) {
            item.Dispose();
}
}
}
            _items = items;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // With disposing false, only native memory is released; managed items and event
            // handlers are left alone.
            if (disposing)
            {
                ReleaseAll();
            }
            else
            {
                ReleaseNative();
            }
        }

        /// <summary>
        /// Performs a C#-style destruction.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
