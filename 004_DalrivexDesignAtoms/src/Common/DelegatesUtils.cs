/*
 * Builds a Draw handler for the caller to subscribe, and hooks EndDraw on the given drawer. When a
 * drawer raises EndDraw, both handlers are removed from it, so later draws are not handled.
 */
using System;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Drawing;

namespace Dalrivex.DesignAtoms.Common
{
    public class DelegatesUtils
    {
        public static EventHandler<DrawEventArgs> CreateAutoUnsubscribeEventHandler(Drawer drawer, Action<object, DrawEventArgs> action)
        {
            EventHandler<DrawEventArgs> eventHandler = null;
            eventHandler = (sender, args) =>
            {
                action?.Invoke(sender, args);
            };

            EventHandler<EndDrawEventArgs> endDrawEventHandler = null;
            endDrawEventHandler = (sender, args) =>
            {
                // Only a Drawer sender can be unsubscribed from.
                if (!(sender is Drawer currentDrawer))
                    return;

                currentDrawer.Draw -= eventHandler;
                currentDrawer.EndDraw -= endDrawEventHandler;
            };

            drawer.EndDraw += endDrawEventHandler;

            return eventHandler;
        }
    }
}
