using System;
using System.Windows.Input;
using Belvodex.MVVM.Wpf;
using Solrelio.UI.Common;

namespace Solrelio.UI.Pages.Common
{
    /// <summary>
    /// The page with the application's name that the main window shows at start and after
    /// sign-out; it has no breadcrumbs and loads nothing.
    /// </summary>
    [WpfView(typeof(LogoPage))]
    public sealed class LogoPageViewModel : ContentPageViewModelBase
    {
        public override Tuple<ICommand, string>[] Breadcrumbs { get; } = new Tuple<ICommand, string>[0];

        public override ContentPages ContentPage => ContentPages.LogoPage;
    }
}
