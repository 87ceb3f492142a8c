using System.Windows.Controls;

namespace Solrelio.UI.Pages.Store
{
    /// <summary>
    /// The User Interface of the foundries browser.
    /// </summary>
    public partial class FoundriesBrowserPage : UserControl
    {
        #region Construction

        public FoundriesBrowserPage()
        {
            InitializeComponent();
        }

        #endregion
    }

    public class FoundriesBrowserPageConfiguration { }
}
