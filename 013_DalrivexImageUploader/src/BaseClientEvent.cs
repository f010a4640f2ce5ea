/*
 * Pairs an event identifier of type T with the name of a client-side handler;
 * BaseControl.WriteEvents groups these pairs by EventName into a script object of handler lists.
 */
using System.ComponentModel;

namespace Dalrivex.ImageUploader
{
    public class BaseClientEvent<T>
    {
        public BaseClientEvent()
        {
        }

        public BaseClientEvent(T eventName, string handlerName)
        {
            EventName = eventName;
            HandlerName = handlerName;
        }

        [Browsable(true), NotifyParentProperty(true)]
        public T EventName
        {
            get;
            set;
        }

        [Browsable(true), NotifyParentProperty(true)]
        public string HandlerName
        {
            get;
            set;
        }
    }
}
