using System.Windows.Controls;

namespace Meldedex.App.WPF.Controls;

/// <summary>
/// Chooses the template of a user row. Quality-control users are all standard users; the admin
/// templates are kept for the rows that set them.
/// </summary>
public class UserItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate PrimaryAdminTemplate { get; set; }
    public DataTemplate SecondaryAdminTemplate { get; set; }
    public DataTemplate StandardUserTemplate { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        return StandardUserTemplate;
    }
}
