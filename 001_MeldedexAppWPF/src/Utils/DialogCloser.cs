/*
 * Lets a view model close a window by setting an attached bool? property: the change callback
 * copies the new value into Window.DialogResult, which WPF uses to close a modally shown window.
 */
using System.Windows;

namespace Meldedex.App.WPF.Utils;

public static class DialogCloser
{
    public static readonly DependencyProperty DialogResultProperty =
        DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(DialogCloser), new PropertyMetadata(DialogResultChanged));

    private static void DialogResultChanged(
        DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Window window)
            window.DialogResult = e.NewValue as bool?;
    }
    public static void SetDialogResult(Window target, bool? value)
    {
        target.SetValue(DialogResultProperty, value);
    }
}
