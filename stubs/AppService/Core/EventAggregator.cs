// Stand-in for AppService's event aggregator: delivers published messages to subscribers that handle them.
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

        /// <summary>Hands the message to every live subscriber that handles its type.</summary>
        public void Publish<TMessage>(TMessage message)
        {
            List<IHandle<TMessage>> handlers;
            lock (_subscribers)
            {
                _subscribers.RemoveAll(s => !s.IsAlive);
                handlers = _subscribers.Select(s => s.Target).OfType<IHandle<TMessage>>().ToList();
            }
            foreach (var handler in handlers)
            {
                handler.Handle(message);
            }
        }
    }
}
