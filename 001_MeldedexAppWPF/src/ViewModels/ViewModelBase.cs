/*
 * Base for the view models, adding static shortcuts that navigate through the shared
 * NavigationService instance to the dashboard or the test-error view.
 */
using Meldedex.App.WPF.Services.Navigation;

namespace Meldedex.App.WPF.ViewModels;

public abstract class ViewModelBase : ObservableObject
{
    public static void NavigateToDashboardPage() => NavigationService.Instance.GoTo("DashboardPage");

    public static void NavigateToErrorView() => NavigationService.Instance.GoTo("TestErrorView");
}
