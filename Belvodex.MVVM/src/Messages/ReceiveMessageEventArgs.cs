/*
 * Carries one bus message to handlers. The bus creates a new instance for each delivery, so both
 * flags start false.
 */
using System;

namespace Belvodex.MVVM.Messages
{
    public class ReceiveMessageEventArgs : EventArgs
    {
        public IViewModelMessage Message { get; }
        public Boolean IsHandled { get; set; } = false;
        public Boolean IsIgnored { get; set; } = false;

        public ReceiveMessageEventArgs(IViewModelMessage message)
        {
            Message = message;
        }
    }
}
