/*
 * Process-wide message bus. View models register handlers, and each posted message goes to the
 * handlers registered at delivery time. Delivery happens on the context captured when the shared
 * instance was created.
 */
using System;
using System.Threading;

namespace Belvodex.MVVM.Messages
{
    public class ViewModelMessageBus
    {
        public static readonly ViewModelMessageBus SharedMessageBus = new ViewModelMessageBus();

        private readonly SynchronizationContext _synchronizationContext;

        private event EventHandler<ReceiveMessageEventArgs> ReceiveMessage;
        
        private ViewModelMessageBus()
        {
            // Captured when the static field initializes. If it is null there, every post is
            // delivered synchronously on the posting thread.
            _synchronizationContext = SynchronizationContext.Current;
        }

        public void RegisterEventHandler(EventHandler<ReceiveMessageEventArgs> eventHandler)
        {
            ReceiveMessage += eventHandler;
        }

        public void UnregisterEventHandler(EventHandler<ReceiveMessageEventArgs> eventHandler)
        {
            ReceiveMessage -= eventHandler;
        }
 
        public void PostViewModelMessage(IViewModelMessage message)
        {
            if (_synchronizationContext != null 
                && _synchronizationContext != SynchronizationContext.Current)
            {
                // The handler list is read when the posted callback runs, so registrations made in
                // between are included.
                _synchronizationContext.Post(cb =>
                {
                    ReceiveMessage?.Invoke(this, new ReceiveMessageEventArgs(message));
                }, null);
            }
            else
            {
                ReceiveMessage?.Invoke(this, new ReceiveMessageEventArgs(message));    
            }
            
        }
    }
}
