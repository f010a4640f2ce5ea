namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// Represents a client-side event handler of a thumbnail.
    /// </summary>
    public class ThumbnailClientEvent : BaseClientEvent<ThumbnailClientEventNames>
    {
        /// <summary>
        /// Instantiates the <see cref="Dalrivex.ImageUploader.ThumbnailClientEvent"/> class.
        /// </summary>
        public ThumbnailClientEvent()
        {
        }

        /// <summary>
        /// Instantiates the <see cref="Dalrivex.ImageUploader.ThumbnailClientEvent"/> class with the specified event and handler.
        /// </summary>
        /// <param name="eventName">The name of the event.</param>
        /// <param name="handlerName">The name of the client-side handler.</param>
        public ThumbnailClientEvent(ThumbnailClientEventNames eventName, string handlerName)
            : base(eventName, handlerName)
        {
        }
    }
}
