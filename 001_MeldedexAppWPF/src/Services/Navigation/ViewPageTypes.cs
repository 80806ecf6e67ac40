namespace Meldedex.App.WPF.Services.Navigation;

/// <summary>
/// The names of the pages navigated to by name; each is Views/&lt;name&gt;.xaml.
/// </summary>
public static class ViewPageTypes
{
    public const string DashboardPage = "DashboardPage";
    public const string QualityControlPage = "QualityControlPage";
    public const string StopExhalingView = "StopExhalingView";
    public const string PreparingTestResultView = "PreparingTestResultView";
    public const string Tutorial = "Tutorial";
}
