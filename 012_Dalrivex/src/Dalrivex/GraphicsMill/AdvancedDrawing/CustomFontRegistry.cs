/*
 * Adds a font-missing notification to a font registry. Managed handlers are merged into one
 * multicast delegate through the explicit event accessors. The native callback converts a native
 * font name into a managed string. It then raises the event with this registry as the sender and
 * inside the event arguments.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    public sealed class CustomFontRegistry : FontRegistry
    {
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private GCHandle _delegateHandle;
        private NativeFontMissingDelegate _nativeFontMissingDelegate;
        private EventHandler<FontMissingEventArgs> _fontMissing;

        public event EventHandler<FontMissingEventArgs> FontMissing
        {
            add
            {
                this._fontMissing = (EventHandler<FontMissingEventArgs>) Delegate.Combine((Delegate) this._fontMissing, (Delegate) value);
                GC.KeepAlive((object) this);
            }
            remove
            {
                this._fontMissing = (EventHandler<FontMissingEventArgs>) Delegate.Remove((Delegate) this._fontMissing, (Delegate) value);
                GC.KeepAlive((object) this);
            }
        }

        private void raise_FontMissing(object sender, FontMissingEventArgs e)
        {
            this._fontMissing((object) sender, e);
            GC.KeepAlive((object)this);
        }

        private protected unsafe void NativeFontMissingCallback(std.ll* A_0)
        {
            // With no subscribers the callback returns before converting the native string, so no
            // event arguments are built.
            if (this._fontMissing == null)
                return;
            FontMissingEventArgs e = new FontMissingEventArgs(MarshalUtils.GetManagedString(A_0), this);
            this._fontMissing((object) this, e);
            GC.KeepAlive((object)this);
        }
    }
}
