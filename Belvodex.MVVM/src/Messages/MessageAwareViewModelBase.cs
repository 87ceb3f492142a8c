/*
 * View model base that listens to the shared message bus only while active. Subclasses react by
 * overriding DidReceivedViewModelMessage, which receives every message posted on the bus,
 * including messages this view model posted itself.
 */
using System.Windows.Input;
using Belvodex.MVVM.Core;

namespace Belvodex.MVVM.Messages
{
	public abstract class MessageAwareViewModelBase : MvvmViewModelBase
    {
        protected override void OnActivate()
        {
            // The handler is registered before base activation and removed after base
            // deactivation. Activating twice without deactivating adds the same handler twice.
            ViewModelMessageBus.SharedMessageBus.RegisterEventHandler(SharedMessageBus_ReceiveMessage);
            base.OnActivate();
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            ViewModelMessageBus.SharedMessageBus.UnregisterEventHandler(SharedMessageBus_ReceiveMessage);
        }

        public ICommand CreateMessageCommand(IViewModelMessage message)
        {
            // The command parameter is ignored and can-execute is always true. Each execution
            // posts the same message instance.
            return new DelegatingCommand<object>(parameter =>
            {
                PostViewModelMessage(message);
            });
        }
        
        public void PostViewModelMessage(IViewModelMessage viewModelMessage)
        {
            ViewModelMessageBus.SharedMessageBus.PostViewModelMessage(viewModelMessage);
        }

        protected virtual void DidReceivedViewModelMessage(IViewModelMessage viewModelMessage)
        {
            // nop
        }

        private void SharedMessageBus_ReceiveMessage(object sender, ReceiveMessageEventArgs e)
        {
            DidReceivedViewModelMessage(e.Message);
        }
    }
}
