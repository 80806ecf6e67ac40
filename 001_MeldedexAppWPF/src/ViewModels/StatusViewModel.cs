/*
 * Holds the text, image and button state of one status tile for data binding, and each property
 * raises change notification through the base class when its value changes. Subclasses fill in the
 * properties. The view-more command opens a modal details window bound to this same instance, so
 * the window shows whatever values the tile holds when it opens.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows;

namespace Meldedex.App.WPF.ViewModels
{
    public class StatusViewModel : ObservableObject
    {
        public string? _value;

        public string? Value
        {
            get => _value;
            // SetProperty stores the value and raises PropertyChanged only when it differs from
            // the old one, so assigning the same string again causes no UI refresh.
            set { SetProperty(ref _value, value); }
        }

        public string? _description;

        public string? Description
        {
            get => _description;
            set { SetProperty(ref _description, value); }
        }

        public string? _helpLink;

        public string? HelpLink
        {
            get => _helpLink;
            set { SetProperty(ref _helpLink, value); }
        }

        private string? _imagePath;

        public string? ImagePath
        {
            get => _imagePath;
            set { SetProperty(ref _imagePath, value); }
        }

        public string? _testCenterAdminEmail;

        public string? TestCenterAdminEmail
        {
            get => _testCenterAdminEmail;
            set { SetProperty(ref _testCenterAdminEmail, value); }
        }

        public string? _meldedexSupportEmail = "support@devicemaker.example";

        public string? MeldedexSupportEmail
        {
            get => _meldedexSupportEmail;
            set { SetProperty(ref _meldedexSupportEmail, value); }
        }

        /// <summary>
        /// Until it is set, this holds the enum's zero value, Visible.
        /// </summary>
        private Visibility _statusBarButtonVisibility;

        public Visibility StatusBarButtonVisibility
        {
            get => _statusBarButtonVisibility;
            set { SetProperty(ref _statusBarButtonVisibility, value); }
        }

        private string? _valueDescription;

        public string? ValueDescription
        {
            get => _valueDescription;
            set { SetProperty(ref _valueDescription, value); }
        }

        /// <summary>
        /// Created on the first access to ViewMoreCommand and reused afterwards, so every binding
        /// shares one command instance.
        /// </summary>
        private RelayCommand? _viewMoreCommand;

        /// <summary>
        /// Runs ViewMore when CanExecuteViewMore allows it.
        /// </summary>
        public RelayCommand ViewMoreCommand => _viewMoreCommand ??= new RelayCommand(ViewMore, CanExecuteViewMore);

        /// <summary>
        /// Details can be shown once the tile has a description.
        /// </summary>
        protected virtual bool CanExecuteViewMore()
        {
            return !string.IsNullOrEmpty(Description);
        }

        /// <summary>
        /// Shows the tile's description, help link and support e-mail in the details window.
        /// </summary>
        protected virtual void ViewMore()
        {
            // Setting the owner to the main window keeps the dialog above it. DataContext is this
            // view model, so the dialog reads the same bound properties.
            var window = new Views.DeviceDetailsView
            {
                DataContext = this,
                Owner = Application.Current.MainWindow
            };
            // ShowDialog blocks here until the details window closes.
            window.ShowDialog();
        }

        private bool _moreInfoButtonEnabled;

        public bool MoreInfoButtonEnabled
        {
            get => _moreInfoButtonEnabled;
            set { SetProperty(ref _moreInfoButtonEnabled, value); }
        }
    }
}
