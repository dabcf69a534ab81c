using System.Windows;
using System.Windows.Controls;

namespace ZENSAVIK.UI.Views
{
    /// <summary>
    /// Stores Home View and all it's logic details.
    /// </summary>
    public sealed partial class HomeView : UserControl
    {
        public HomeView()
        {
            // Builds the named elements that the view's bindings look up by name.
            InitializeComponent();
        }
    }
}
