using System.ComponentModel;

namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// <para>Represents a label for client events.</para>
    /// </summary>
    public class BaseClientEvent<T>
    {
        /// <summary>
        /// Constructs an instance of the BaseClientEvent class.
        /// </summary>
        public BaseClientEvent() { }

        /// <summary>
        /// Constructs an instance of the ClientEvents class with specifed event name ans handler name.
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="handlerName"></param>
        public BaseClientEvent(T eventName, string handlerName)
        {
            // Either value may be null here; nothing is validated until the event is rendered.
            EventName = eventName;
            HandlerName = handlerName;
        }

        /// <summary>
        /// <para>ClientEvents.</para>
        /// </summary>
        [NotifyParentProperty(true)]
        [Browsable(true)]
        public T EventName { get; set; }

        /// <summary>
        /// <para>Determines the event handler name.</para>
        /// </summary>
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public string HandlerName { get; set; }
    }
}
