// Stand-in for AppService's event aggregator: the program subscribes to the iTunes-decrypt messages, which only the
// decrypting engine publishes; that engine is a stand-in too, so nothing is published and no subscriber is kept.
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
        public void Subscribe(object subscriber)
        {
        }
    }
}
