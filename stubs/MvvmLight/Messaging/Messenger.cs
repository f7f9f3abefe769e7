// Stand-in for MvvmLight's GalaSoft.MvvmLight.Messaging (package not served): Messenger.Default with
// Register/Send/Unregister and NotificationMessage. Recipients are held weakly (window code-behinds register
// and never unregister), so a registration lives only as long as its recipient.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GalaSoft.MvvmLight.Messaging
{
    public class MessageBase
    {
        public MessageBase(object sender)
        {
            Sender = sender;
        }

        public MessageBase(object sender, object target) : this(sender)
        {
            Target = target;
        }

        public object Sender { get; protected set; }

        public object Target { get; protected set; }
    }

    public class NotificationMessage : MessageBase
    {
        public NotificationMessage(string notification) : base(null)
        {
            Notification = notification;
        }

        public NotificationMessage(object sender, string notification) : base(sender)
        {
            Notification = notification;
        }

        public NotificationMessage(object sender, object target, string notification) : base(sender, target)
        {
            Notification = notification;
        }

        public string Notification { get; private set; }
    }

    public interface IMessenger
    {
        void Register<TMessage>(object recipient, Action<TMessage> action);
        void Send<TMessage>(TMessage message);
        void Unregister(object recipient);
    }

    public class Messenger : IMessenger
    {
        private static readonly object CreationLock = new object();
        private static IMessenger _default;

        // получатель -> его подписки; ключ слабый, подписки живут, пока жив получатель
        private readonly ConditionalWeakTable<object, List<Delegate>> _actions = new ConditionalWeakTable<object, List<Delegate>>();
        private readonly List<WeakReference> _recipients = new List<WeakReference>();
        private readonly object _sync = new object();

        public static IMessenger Default
        {
            get
            {
                lock (CreationLock)
                {
                    if (_default == null)
                        _default = new Messenger();
                    return _default;
                }
            }
        }

        public void Register<TMessage>(object recipient, Action<TMessage> action)
        {
            if (recipient == null || action == null)
                return;
            lock (_sync)
            {
                List<Delegate> list;
                if (!_actions.TryGetValue(recipient, out list))
                {
                    list = new List<Delegate>();
                    _actions.Add(recipient, list);
                    _recipients.Add(new WeakReference(recipient));
                }
                list.Add(action);
            }
        }

        public void Send<TMessage>(TMessage message)
        {
            var toCall = new List<Action<TMessage>>();
            lock (_sync)
            {
                _recipients.RemoveAll(r => !r.IsAlive);
                foreach (var reference in _recipients)
                {
                    var recipient = reference.Target;
                    List<Delegate> list;
                    if (recipient != null && _actions.TryGetValue(recipient, out list))
                        toCall.AddRange(list.OfType<Action<TMessage>>());
                }
            }
            foreach (var action in toCall)
                action(message);
        }

        public void Unregister(object recipient)
        {
            if (recipient == null)
                return;
            lock (_sync)
            {
                _actions.Remove(recipient);
                _recipients.RemoveAll(r => !r.IsAlive || ReferenceEquals(r.Target, recipient));
            }
        }
    }
}
