/*
 * Backing delegate fields for SyncHandler's eight events. The custom add and remove accessors
 * update them atomically, and the raise_ methods invoke them.
 */
using System;

namespace Dalrivex.GraphicsMill
{
    public partial class SyncHandler 
    {

        private ProgressEventHandler onProgress;
        private EventHandler onAborted;
        private EventHandler onPaused;
        private EventHandler onContinued;
        private StopEventHandler onStopping;
        private EventHandler onStarting;
        private EventHandler onStarted;
        private StopEventHandler onStopped;
    
    }
}
