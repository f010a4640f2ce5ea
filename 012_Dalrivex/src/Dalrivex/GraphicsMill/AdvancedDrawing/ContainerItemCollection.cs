using System;
using System.Collections.ObjectModel;

namespace Dalrivex.GraphicsMill.AdvancedDrawing {
	/// <summary>
	/// Represents a collection of container items.
	/// </summary>
	/// <remarks>
    /// <para>This class is used to store items of a <see cref="GraphicsContainer"/> object.</para>
    /// </remarks>
	public sealed class ContainerItemCollection : Collection<Item>	{
		/// <summary>
		/// Items do not notify this container when the collection changes.
		/// </summary>
		private GraphicsContainer _container;
		private bool _enableSync = true;

		// Internal members.
		internal ContainerItemCollection(GraphicsContainer container) {
			// A null container is rejected, so the container field is never null after
			// construction.
			if (container == null)
				throw new ArgumentNullException("graphics");

			_container = container;
		}
	}
}
