/*
 * Shows WPF message boxes for view models, translating the library's button, icon and result enums
 * to the WPF ones and back. The owner overload locates the view model's view and requires it to be
 * a Window; the other shows a box with no owner. Both go through ShowMessageInternal, which
 * converts the requested default result, runs the modal box and converts the pressed button back.
 */
using System.Windows;

namespace Belvodex.MVVM.Wpf
{
    using Core;

    public class WpfMessageBoxService : IMvvmMessageBoxService
    {
        private readonly IMvvmViewLocator _viewLocator;

        public WpfMessageBoxService(IMvvmViewLocator viewLocator)
        {
            _viewLocator = viewLocator;
        }

        public MvvmDialogResult ShowMessageBox(string text, string caption = null, MvvmButtons buttons = MvvmButtons.Ok,
            MvvmDialogTypes dialogType = MvvmDialogTypes.None, MvvmDialogResult defaultResult = MvvmDialogResult.None)
        {
            // Passes a null window, so the box is shown without an owner.
            return ShowMessageInternal(null, text, caption, buttons, dialogType, defaultResult);
        }

        public MvvmDialogResult ShowMessageBox(IMvvmViewModel owner, string text, string caption = null, 
            MvvmButtons buttons = MvvmButtons.Ok, MvvmDialogTypes dialogType = MvvmDialogTypes.None, 
            MvvmDialogResult defaultResult = MvvmDialogResult.None)
        {
            // An owner whose view is not a Window throws, rather than falling back to a box with
            // no owner.
            var ownerWindow = _viewLocator.Locate(owner) as System.Windows.Window;

            return ownerWindow != null
                ? ShowMessageInternal(ownerWindow, text, caption, buttons, dialogType, defaultResult) 
                : throw new System.ArgumentException("Owner ViewModel WpfView specifies invalid Window control.");
        }

        protected MvvmDialogResult ShowMessageInternal(System.Windows.Window window, string text, string caption, 
            MvvmButtons buttons, MvvmDialogTypes dialogType, MvvmDialogResult defaultResult)
        {
            // The two ResultConverter overloads differ only by parameter type. Here a
            // MvvmDialogResult maps to a MessageBoxResult; on the return line the mapping runs the
            // other way.
            var mbResult = window != null
                ? System.Windows.MessageBox.Show(window, text, caption, ButtonsConverter(buttons), DialogTypeConverter(dialogType), ResultConverter(defaultResult))
                : System.Windows.MessageBox.Show(text, caption, ButtonsConverter(buttons), DialogTypeConverter(dialogType), ResultConverter(defaultResult));

            // Example: pressing Yes on a YesNo box gives MessageBoxResult.Yes, which is returned
            // as MvvmDialogResult.Yes.
            return ResultConverter(mbResult);
        }

        private MessageBoxButton ButtonsConverter(MvvmButtons buttons)
        {
            switch (buttons)
            {
                case MvvmButtons.Ok:
                    return MessageBoxButton.OK;
                case MvvmButtons.OkCancel:
                    return MessageBoxButton.OKCancel;
                case MvvmButtons.YesNo:
                    return MessageBoxButton.YesNo;
                case MvvmButtons.YesNoCancel:
                    return MessageBoxButton.YesNoCancel;
                // Any value not listed shows a single OK button.
                default:
                    return MessageBoxButton.OK;
            }
        }

        private MessageBoxImage DialogTypeConverter(MvvmDialogTypes dialogType)
        {
            switch (dialogType)
            {
                case MvvmDialogTypes.Error:
                    // WPF also names Hand as Error, Asterisk as Information and Exclamation as
                    // Warning, so each type gets its matching icon.
                    return MessageBoxImage.Hand;
                case MvvmDialogTypes.Confirmation:
                    return MessageBoxImage.Question;
                case MvvmDialogTypes.Warning:
                    return MessageBoxImage.Exclamation;
                case MvvmDialogTypes.Information:
                    return MessageBoxImage.Asterisk;
                default:
                    // None and any value not listed show no icon.
                    return MessageBoxImage.None;
            }
        }

        private MvvmDialogResult ResultConverter(System.Windows.MessageBoxResult mbResult)
        {
            switch (mbResult)
            {
                case MessageBoxResult.None:
                    return MvvmDialogResult.None;
                case MessageBoxResult.OK:
                    return MvvmDialogResult.Ok;
                case MessageBoxResult.Cancel:
                    return MvvmDialogResult.Cancel;
                case MessageBoxResult.Yes:
                    return MvvmDialogResult.Yes;
                case MessageBoxResult.No:
                    return MvvmDialogResult.No;
                default:
                    // Any WPF result not listed becomes None.
                    return MvvmDialogResult.None;
            }
        }

        private MessageBoxResult ResultConverter(MvvmDialogResult dialogResult)
        {
            switch (dialogResult)
            {
                case MvvmDialogResult.None:
                    return MessageBoxResult.None;
                case MvvmDialogResult.Ok:
                    return MessageBoxResult.OK;
                case MvvmDialogResult.Cancel:
                    return MessageBoxResult.Cancel;
                case MvvmDialogResult.Yes:
                    return MessageBoxResult.Yes;
                case MvvmDialogResult.No:
                    return MessageBoxResult.No;
                default:
                    // Any requested default not listed becomes MessageBoxResult.None.
                    return MessageBoxResult.None;
            }
        }
    }
}
