/*
 * Lists the current user's inspection reports on a page and filters them to either draft or
 * completed state. Each refresh first awaits the factory's UpdateReportViews, then RedrawReports
 * copies the matching views into the view model's bound Reports collection and recolours the two
 * state buttons. Refreshes run when the page appears, when the logged-in user changes and after a
 * confirmed delete. Tapping a row loads the full report by its UniqueId and opens it in
 * ReportPage; the add action opens ReportPage on a new ReportModel.
 */
using DordeVik.Helpers;
using DordeVik.Interfaces;
using DordeVik.ViewModels;
using CaltaLix.Models.Report;
using DordeVik.Views.Report;
using Microsoft.Extensions.Logging;
using CaltaLix.Models.User;

namespace DordeVik.Views;

public partial class InspectionsPage : ContentPage
{
    readonly IReportsFactory _reportsFactory;
    private readonly LoginStorage _loginStorage;
    readonly InspectionsViewModel _vm;
    /// <summary>
    /// The filter RedrawReports applies; only the two show handlers change it.
    /// </summary>
    ReportState _currentState;
    private readonly ILogger<InspectionsPage> _logger;
    public InspectionsPage(LoginStorage loginStorage)
    {
        _reportsFactory = App.GetService<IReportsFactory>();
        _logger = App.GetService<Services.LoggingService>().CreateLogger<InspectionsPage>();
        _loginStorage = loginStorage;
        InitializeComponent();
        _vm = new InspectionsViewModel();
        BindingContext = _vm;
        _vm.AddTapped += Vm_AddTapped;
        _vm.DeleteReportTapped += VmOnDeleteReportTapped;
        this.Appearing += InspectionsPage_Appearing;
        this.Disappearing += InspectionsPage_Disappearing;
        // Refreshes the list when the logged-in user changes.
        _loginStorage.State.UserChanged += OnUserChanged;
    }

    private void OnUserChanged(object sender, UserModel e)
    {
        // The event may arrive off the main thread, and the redraw touches bound UI state.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            await _reportsFactory.UpdateReportViews();
            RedrawReports();
        });
    }

    private void InspectionsPage_Disappearing(object sender, EventArgs e)
    {
        // Removes the user-change subscription once the page is hidden.
        _loginStorage.State.UserChanged -= OnUserChanged;
    }

    /// <summary>
    /// arg2 is the report's UniqueId, passed as the context menu's CommandParameter. The reload and
    /// redraw touch the bound collection and buttons, so they run on the main thread.
    /// </summary>
    private void VmOnDeleteReportTapped(object sender, string uniqueId)
    {
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            var result = await UserDialogs.Instance.ConfirmAsync("Удалить отчет?", "", "Да", "Нет");
            if (result)
            {
                UserDialogs.Instance.ShowLoading("Удаляю отчет..", false);
                try
                {
                    await _reportsFactory.DeleteReport(uniqueId);
                    // Deleting alone leaves ReportsViews unchanged, so the views are reloaded
                    // before the redraw.
                    await _reportsFactory.UpdateReportViews();
                    RedrawReports();
                }
                finally
                {
                    // Runs even if the delete or reload throws, so the loading overlay is always
                    // removed.
                    UserDialogs.Instance.HideLoading();
                }
            }
        });
    }

    private void RedrawReports()
    {
        // Clears the collection and refills it, so it holds only views whose State equals
        // _currentState.
        _vm.Reports.Clear();
        foreach (var report in _reportsFactory.ReportsViews.Where(z => z.State == _currentState))
        {
            _vm.Reports.Add(report);
        }
        // The button for the active state gets the lighter #96d1ff, and the other gets #2196F3.
        if (_currentState == ReportState.Draft)
        {
            ButtonDraft.BackgroundColor = Color.FromHex("#96d1ff");
            ButtonComplite.BackgroundColor = Color.FromHex("#2196F3");
        }
        else
        {
            ButtonDraft.BackgroundColor = Color.FromHex("#2196F3");;
            ButtonComplite.BackgroundColor = Color.FromHex("#96d1ff");
        }
    }

    private void Vm_ShowComplitedTapped(object sender, EventArgs e)
    {
        _currentState = ReportState.Complite;
        RedrawReports();
    }

    private void Vm_ShowDraftTapped(object sender, EventArgs e)
    {
        _currentState = ReportState.Draft;
        RedrawReports();
    }

    async void InspectionsPage_Appearing(object sender, EventArgs e)
    {
        await _reportsFactory.UpdateReportViews();
        RedrawReports();
    }

    async void Vm_AddTapped(object sender, EventArgs e) =>
        await Navigation.PushAsync(new ReportPage(new ReportModel(true, _loginStorage.State.User.Id)));

    async void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
    {
        var report = (ReportsView)e.Item;
        // The list row holds only a view; the full report is fetched by its UniqueId before the
        // page opens.
        ReportPage page = new ReportPage(await _reportsFactory.GetReportById(report.UniqueId));
        await Navigation.PushAsync(page);
    }
}
