/*
 * Dialog that moves the caret of its value text box to the end of the text each time it is
 * activated, unless a "value.jumpBack" control message has turned that off.
 */
using System;
using Belvodex.MVVM.Core;

namespace Solrelio.UI.Components.Controls.Dialogs
{
    public partial class TextInputDialog : IMvvmControlMessageAware
    {
        private bool _doJumpBack = true;

        public TextInputDialog()
        {
            InitializeComponent();
        }


        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            if (_doJumpBack)
            {
                PART_ValueTextBox.SelectionStart = PART_ValueTextBox.Text.Length;
            }
        }

        public bool HandleControlMessage(string message, object parameter = null)
        {
            if (message == "value.jumpBack")
            {
                // A null parameter turns the jump off; the setting stays until the next such
                // message, and any other message returns false.
                _doJumpBack = (bool?) parameter ?? false;

                return true;
            }

            return false;
        }
        
    }
}
