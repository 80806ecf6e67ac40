/*
 * Header user control with a bindable ShowStatusIcons flag that defaults to true.
 */
using System.Windows;
using System.Windows.Controls;

namespace Meldedex.App.WPF.Views
{
    public partial class HeaderView : UserControl
    {
        /// <summary>
        /// XAML bindings and styles set this value directly, not through the CLR property, so the
        /// wrapper below does nothing else.
        /// </summary>
        public static readonly DependencyProperty ShowStatusIconsProperty =
            DependencyProperty.Register("ShowStatusIcons", typeof(bool), typeof(HeaderView), new PropertyMetadata(true));

        public bool ShowStatusIcons
        {
            get => (bool)GetValue(ShowStatusIconsProperty);
            set => SetValue(ShowStatusIconsProperty, value);
        }
        public HeaderView()
        {
            InitializeComponent();
        }
    }
}
