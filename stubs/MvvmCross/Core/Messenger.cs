// Stands in for MvvmCross's Messenger plugin (IMvxMessenger, MvxMessengerHub, MvxMessage, MvxSubscriptionToken).
namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }

    /// <summary>
    /// Keeps a subscription alive: the hub holds subscriptions only weakly, so a subscription lasts
    /// while its token is referenced, until Unsubscribe or Dispose.
    /// </summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _unsubscribe;

        internal MvxSubscriptionToken(Guid id, Action unsubscribe, object subscription)
        {
            Id = id;
            _unsubscribe = unsubscribe;
            Subscription = subscription;
        }

        public Guid Id { get; }

        internal object Subscription { get; }

        public void Dispose() => _unsubscribe();
    }

    public interface IMvxMessenger
    {
        /// <summary>The action runs on the publisher's thread.</summary>
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionId) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly Dictionary<Type, Dictionary<Guid, WeakReference<Action<MvxMessage>>>> _subscriptions =
            new Dictionary<Type, Dictionary<Guid, WeakReference<Action<MvxMessage>>>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            var id = Guid.NewGuid();
            Action<MvxMessage> deliver = message => deliveryAction((TMessage)message);
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var ofType))
                    _subscriptions[typeof(TMessage)] = ofType = new Dictionary<Guid, WeakReference<Action<MvxMessage>>>();
                ofType[id] = new WeakReference<Action<MvxMessage>>(deliver);
            }
            return new MvxSubscriptionToken(id, () => Remove(typeof(TMessage), id), deliver);
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionId) where TMessage : MvxMessage
            => Remove(typeof(TMessage), subscriptionId.Id);

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            var toDeliver = new List<Action<MvxMessage>>();
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(message.GetType(), out var ofType))
                    return;
                foreach (var pair in ofType.ToList())
                {
                    if (pair.Value.TryGetTarget(out var deliver))
                        toDeliver.Add(deliver);
                    else
                        ofType.Remove(pair.Key);
                }
            }
            foreach (var deliver in toDeliver)
                deliver(message);
        }

        /// <summary>
        /// MvvmCross's hub publishes an MvxSubscriberChangeMessage with the new subscriber count on
        /// subscribe and unsubscribe, and this stub publishes none.
        /// </summary>
        private void Remove(Type messageType, Guid id)
        {
            lock (_subscriptions)
            {
                if (_subscriptions.TryGetValue(messageType, out var ofType))
                    ofType.Remove(id);
            }
        }
    }
}
