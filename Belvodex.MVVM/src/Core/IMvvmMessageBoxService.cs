/*
 * Defines the button sets, results and message categories for message boxes, plus a service that
 * shows text with an optional caption, buttons, type and default result. It returns the chosen
 * MvvmDialogResult, and one overload also takes an owner view model.
 */
namespace Belvodex.MVVM.Core
{
    public enum MvvmButtons
    {
        Ok,
        OkCancel,
        YesNoCancel,
        YesNo
    }

    public enum MvvmDialogResult
    {
        None,
        Ok,
        Cancel,
        Yes,
        No,
        Error
    }

    public enum MvvmDialogTypes
    {
        None,
        Error,
        Confirmation,
        Warning,
        Information
    }

    public interface IMvvmMessageBoxService
    {
        MvvmDialogResult ShowMessageBox(string text, string caption = null, MvvmButtons buttons = MvvmButtons.Ok, MvvmDialogTypes dialogType = MvvmDialogTypes.None, MvvmDialogResult defaultResult = MvvmDialogResult.None);
        MvvmDialogResult ShowMessageBox(IMvvmViewModel owner, string text, string caption = null, MvvmButtons buttons = MvvmButtons.Ok, MvvmDialogTypes dialogType = MvvmDialogTypes.None, MvvmDialogResult defaultResult = MvvmDialogResult.None);
    }
}
