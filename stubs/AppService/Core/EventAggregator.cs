// Stand-in for AppService's event aggregator: keeps the subscribers that register with it; nothing publishes here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace AppService.Core
{
    /// <summary>Marks a subscriber of the event aggregator.</summary>
    public interface IHandle
    {
    }

    public interface IHandle<TMessage> : IHandle
    {
        void Handle(TMessage message);
    }

    public class EventAggregator
    {
        private readonly List<WeakReference> _subscribers = new List<WeakReference>();

        public void Subscribe(object subscriber)
        {
            lock (_subscribers)
            {
                if (!_subscribers.Any(s => s.Target == subscriber))
                {
                    _subscribers.Add(new WeakReference(subscriber));
                }
            }
        }
    }
}
