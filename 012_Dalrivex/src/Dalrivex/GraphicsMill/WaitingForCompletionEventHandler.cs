/*
 * Declares the handler signature for the manager's per-pass waiting notification.
 */
using System;
using System.Runtime;
using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill
{
	public delegate void WaitingForCompletionEventHandler(object sender, EventArgs e);
}
