namespace ZENSAVIK.UI.Views
{
    using System.Windows;
    using System.Windows.Interop;

    using ZENSAVIK.UI.ViewModels;

    /// <summary>
    /// Interaction logic for WarningView.xaml
    /// </summary>
    public sealed partial class WarningView : Window
    {
        public WarningView()
        {
            InitializeComponent();
        }

        public string Message
        {
            get
            {
                return this.txtText.Text;
            }

            set
            {
                this.txtText.Text = value;
            }
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            this.SetResultAndClose(true);
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.SetResultAndClose(false);
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.SetResultAndClose(null);
        }

        private void SetResultAndClose(bool? result)
        {
            // Setting DialogResult throws unless the window was shown with ShowDialog, so a
            // modeless window is not closed here. The thread is also modal while another window
            // shows as a dialog, which the exception then tells.
            if (this.IsLoaded && ComponentDispatcher.IsThreadModal)
            {
                try
                {
                    this.DialogResult = result;
                    this.Close();
                }
                catch (System.InvalidOperationException)
                {
                    // Shown modeless: the window stays open.
                }
            }
            // The view model gets the result either way; null means the X button was used.
            if (this.DataContext is WarningViewModel viewModel)
            {
                viewModel.DialogResult = result;
            }
        }

        private void WarningView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is WarningViewModel viewModel)
            {
                // Checked only when the DataContext changes; OK is centred once it stands alone.
                if (!viewModel.ShowCancelButton)
                {
                    this.btnCancel.Visibility = Visibility.Collapsed;
                    this.btnOk.HorizontalAlignment = HorizontalAlignment.Center;
                }
            }
        }

    }
}
