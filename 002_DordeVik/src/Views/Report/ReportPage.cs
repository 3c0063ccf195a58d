/*
 * Shows one category of an inspection report at a time as a scrolling list of input views, with a
 * horizontal bar of category buttons above it. The constructors build the layout. GetTopScroll
 * then fills the bar through GenButtons, and DrawCatWithFields turns each enabled field of the
 * category into a view and keeps it in _reportViews. Moving to another category either redraws
 * this page from a top button or pushes a new ReportPage for the same report object. When the page
 * disappears it flushes the debounced savers of the text views it built, saves the report and
 * raises its change event. The FinishShort page instead uploads the report, has the server prepare
 * a PDF, downloads it, marks the report complete and navigates to the AboutPage route.
 */
using System.Diagnostics;
using DordeVik.Components;
using DordeVik.Components.BrandModel;
using DordeVik.Components.DynamicDefect;
using DordeVik.Components.Multiselect;
using DordeVik.Components.Photo.PhotoInline;
using DordeVik.Helpers;
using DordeVik.Helpers.Debouncer;
using DordeVik.Interfaces;
using DordeVik.Services;
using CaltaLix.Data.Lang;
using CaltaLix.Models.Category;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using CaltaLix.Models.Report.Helpers;
using Microsoft.Extensions.Logging;

namespace DordeVik.Views.Report;

/// <summary>
/// Both public constructors end up running the private one first, so the layout, services and event
/// hooks exist before any category is drawn.
/// </summary>
public class ReportPage : ContentPage
{
    /// <summary>
    /// The three services are resolved from the app's service locator in the private constructor,
    /// not passed in, so each page instance resolves its own references.
    /// </summary>
    private readonly IReportsFactory _reportsFactory;
    private readonly IServerExchange _serverExchange;
    private readonly ILogger<ReportPage> _logger;

    /// <summary>
    /// Set by the constructor and again by each DrawCatWithFields call; the continue button reads
    /// it to find the next category, so it must match what MainStack currently shows.
    /// </summary>
    private CategoryType _currentCategory;
    /// <summary>
    /// The same object is passed to every field view and to every page pushed from here, so edits
    /// made on any of them land in one model.
    /// </summary>
    readonly ReportModel _report;
    /// <summary>
    /// Holds the field views followed by the category's buttons; DrawCatWithFields clears and
    /// refills it on each draw.
    /// </summary>
    protected readonly StackLayout MainStack;
    private readonly ScrollView _mainScrollView;
    protected ScrollView ScrollViewTopButtons;

    /// <summary>
    /// Maps each drawn field to its view. It is never cleared between categories, so it gathers
    /// views from every category drawn on this page instance, and FlushAllPendingSavesAsync flushes
    /// all of them, not only the visible ones.
    /// </summary>
    private readonly Dictionary<FieldId, View> _reportViews;

    /// <summary>
    /// Created by the first GetTopScroll call for a category other than FinishShort and reused on
    /// later calls.
    /// </summary>
    private StackLayout _scrollStackButtons;

    /// <summary>
    /// Builds a two-row grid: row 0 sizes itself to the top button bar, and row 1 takes the rest
    /// for the vertically scrolling field stack. _report is not set here; the public constructor
    /// assigns it afterwards, and the Appearing and Disappearing handlers only read it once the
    /// page is shown.
    /// </summary>
    private ReportPage()
    {
        MainStack = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            Margin = 10
        };

        ScrollViewTopButtons = new ScrollView
        {
            Orientation = ScrollOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
            HeightRequest = 50,
            BackgroundColor = Color.FromArgb("#FF2196F3")
        };

        _reportViews = [];
        _reportsFactory = App.GetService<IReportsFactory>();
        _serverExchange = App.GetService<IServerExchange>();
        _logger = App.GetService<LoggingService>().CreateLogger<ReportPage>();
        // The implicit styles from GetStyles go into the page's resources, so every Label, Entry,
        // Editor, DatePicker and Picker inside this page picks them up.
        Resources = GetStyles();
        _mainScrollView = new ScrollView
        {
            Orientation = ScrollOrientation.Vertical,
            Content = MainStack
        };

        var mainGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star }
            }
        };

        // Grid.Add takes the column, then the row: the button bar goes into the auto-height row 0
        // and the field scroller into the star row 1.
        mainGrid.Add(ScrollViewTopButtons, 0, 0);
        mainGrid.Add(_mainScrollView, 0, 1);

        Content = mainGrid;

        Appearing += ReportPage_Appearing;
        Disappearing += ReportPage_Disappearing;
    }

    /// <summary>
    /// Runs whenever the page leaves view, including when a continue or finish button pushes the
    /// next page. The flush comes before the save, so text still held in a debouncer reaches the
    /// model before it is written. OnReportChanged is raised only after the save, by which point
    /// this page has already removed its own handler.
    /// </summary>
    private async void ReportPage_Disappearing(object sender, EventArgs e)
    {
        _report.ReportChanged -= ReportOnReportChanged;
        _logger.LogInformation("Exiting ReportPage, flushing and saving report {UniqueId}", _report.UniqueId);

        await FlushAllPendingSavesAsync();
        await _reportsFactory.SaveReportAsync(_report);

        _logger.LogInformation("Report {UniqueId} saved successfully on page exit", _report.UniqueId);
        _report.OnReportChanged();
        _logger.LogInformation("Triggered sync for report {UniqueId}", _report.UniqueId);
    }

    /// <summary>
    /// Chains to the two-argument constructor with default(CategoryType), the enum's zero value, so
    /// that constructor draws the page before this one logs the hash.
    /// </summary>
    public ReportPage(ReportModel report) : this(report, default)
    {
        _logger.LogDebug("Opening ReportPage, report hash: {hash}", report.GetHash());
    }

    private void ReportOnReportChanged(object? sender, EventArgs e)
    {
    }

    /// <summary>
    /// The private constructor runs first. Then the category and report are stored, and the top bar
    /// is built before the fields, because both draws read _report.
    /// </summary>
    public ReportPage(ReportModel report, CategoryType category) : this()
    {
        _currentCategory = category;
        _report = report;
        GetTopScroll(category);
        DrawCatWithFields(_currentCategory);
    }

    /// <summary>
    /// Subscribing here and unsubscribing in ReportPage_Disappearing ties the subscription to the
    /// time the page is on screen, including when it is shown again after a pushed page is popped.
    /// </summary>
    private void ReportPage_Appearing(object? sender, EventArgs e)
    {
        _report.ReportChanged += ReportOnReportChanged;
        Title = "Осмотр";
    }
    
    // Basic flush method - waits for all debouncers to save
    private async Task FlushAllPendingSavesAsync()
    {
        // Only EditorView and EntryView expose a DebouncedSaver; any other view type in
        // _reportViews contributes nothing. All flushes start together and are awaited with
        // Task.WhenAll, which completes once every flush has finished and rethrows if any of them
        // failed. When there are no such views, only the info log runs.
        var flushTasks = new List<Task>();
        
        // Access the _reportViews dictionary to get all field views
        foreach (var fieldView in _reportViews.Values)
        {
            DebouncedFieldSaver? saver = null;
            
            // Check different types of views and get their DebouncedSaver
            if (fieldView is EditorView editorView)
            {
                saver = editorView.DebouncedSaver;
            }
            else if (fieldView is EntryView entryView)
            {
                saver = entryView.DebouncedSaver;
            }
            
            if (saver != null)
            {
                _logger.LogDebug("Debounser for '{FieldName}'", saver.FieldName);
                flushTasks.Add(saver.FlushPendingSavesAsync());
            }
        }
        
        if (flushTasks.Count > 0)
        {
            _logger.LogInformation("Flushing {Count} pending field saves", flushTasks.Count);
            await Task.WhenAll(flushTasks);
            _logger.LogInformation("All pending saves flushed successfully");
        }
        else
        {
            _logger.LogInformation("No pending field saves to flush");
        }
    }

    /// <summary>
    /// Rebuilds MainStack for one category: the enabled fields of that category in view-position
    /// order, then the button block for that category. It is called by the constructor and by the
    /// top bar's buttons, and it never rebuilds the top bar itself.
    /// </summary>
    private void DrawCatWithFields(CategoryType category)
    {
        _currentCategory = category;

        MainStack.Children.Clear();
        // Fields outside the category, or with IsFieldEnabled false, get no view and so are not
        // added to _reportViews on this draw.
        foreach (var field in _report.Fields.Where(z => z.GetCategoryType() == category)
                     .Where(z => z.IsFieldEnabled())
                     .OrderBy(z => z.FieldId.GetViewPosition()))
        {
            View view;

            // The input type chooses the view class, and several types share one view. Any input
            // type not named in a case falls to default and throws, so a new FieldInputType needs
            // a case here before a report containing it can be drawn.
            switch (field.InputType())
            {
                // None and Vin both get a single-line entry with the URL keyboard.
                case FieldInputType.None:
                case FieldInputType.Vin:
                    var entryView = new EntryView(field, _report, keyboard: Keyboard.Url);
                    entryView.TextChanged += async (sender, vin) =>
                    {
                    };
                    view = entryView;
                    break;
                case FieldInputType.Text:
                    view = new EditorView(field, _report);
                    break;
                case FieldInputType.Date:
                    view = new DateView(field, _report);
                    break;
                case FieldInputType.Picker:
                    view = new PickerView(field, _report);
                    break;
                // A Header field becomes a centered label that shows the field's name and is not
                // bound to the report.
                case FieldInputType.Header:
                    view = new Label
                    {
                        HorizontalTextAlignment = TextAlignment.Center,
                        Text = field.FieldId.GetName()
                    };
                    break;
                case FieldInputType.PhotoInline:
                    view = new PhotoInlineView(field, _report);
                    break;
                // Number fields reuse EntryView with the numeric keyboard, so they too have a
                // DebouncedSaver to flush.
                case FieldInputType.Number:
                    view = new EntryView(field, _report, keyboard: Keyboard.Numeric);
                    break;
                case FieldInputType.Choise2Window:
                case FieldInputType.Choise2OilNech:
                    view = new Multiselect2ChoiseView(field, _report);
                    break;
                case FieldInputType.MultiselectDot:
                case FieldInputType.MultiselectGur:
                case FieldInputType.MultiselectWetEngine:
                case FieldInputType.MultiselectBelts:
                case FieldInputType.MultiselectTurbo:
                case FieldInputType.MultiselectDiskBrake:
                case FieldInputType.MultiselectWheelBearing:
                case FieldInputType.MultiselectSilent:
                case FieldInputType.MultiselectEnginePallet:
                case FieldInputType.MultiselectPoliceShield:
                case FieldInputType.MultiselectNormNotNormAbsent:
                    view = new Multiselect3ChoiceView(field, _report);
                    break;
                case FieldInputType.MultiselectOil:
                case FieldInputType.MultiselectAntifreeze:
                case FieldInputType.MultiselectRadiators:
                case FieldInputType.MultiselectCondition:
                    view = new MultiselectTopView(field, _report);
                    break;
                case FieldInputType.Select2ColdStart:
                case FieldInputType.Select2UnderhoodSounds:
                case FieldInputType.Select2Vibrations:
                case FieldInputType.Select2Gases:
                case FieldInputType.SelectWorkNotWork:
                case FieldInputType.SelectNormNotNorm:
                case FieldInputType.SelectLightNotLight:
                case FieldInputType.SelectRemoveMarks:
                case FieldInputType.Select2WheelDamper:
                case FieldInputType.Select2OkBacklash:
                case FieldInputType.Select2StabilizerSleeve:
                case FieldInputType.Select2Limitations:
                case FieldInputType.Select2HavePts:
                case FieldInputType.Select2RepairCalc:
                case FieldInputType.Select2MileageFail:
                case FieldInputType.Select2HaveDtp:
                case FieldInputType.Select2UrFace:
                case FieldInputType.Select2HasDtpGibdd:
                case FieldInputType.Select2Wanted:
                case FieldInputType.Select2NoYes:
                    view = new Select2ChoiseView(field, _report);
                    break;
                case FieldInputType.SelectYesNo:
                    view = new SelectYesNoView(field, _report);
                    break;
                case FieldInputType.DynamicDefect:
                    view = new DefectsTopView(field, _report);
                    break;
                // BrandModelTopView receives only the report, not the field.
                case FieldInputType.BrandModel:
                    view = new BrandModelTopView(_report);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // A field drawn earlier by this page already has an entry. Removing it first stops
            // Dictionary.Add from throwing on the duplicate key and replaces the old view with the
            // new one, so the flush sees only the latest view for each field.
            if (_reportViews.ContainsKey(field.FieldId))
            {
                _reportViews.Remove(field.FieldId);
            }

            _reportViews.Add(field.FieldId, view);

            view.HorizontalOptions = LayoutOptions.Fill;
            MainStack.Children.Add(view);
        }

        // The FinishShort click handler reads this variable through its closure, and that branch
        // assigns it only once, so the handler always refers to its own button.
        Button downloadButton;

        // Only the FinishShort category gets the upload and download controls. Every other
        // category gets buttons to continue and to finish.
        if (category == CategoryType.FinishShort)
        {
            var infoLabel = new Label
            {
                Text = "Загрузка осмотра"
            };
            MainStack.Children.Add(infoLabel);
            
            // The progress bar and status label stay hidden until the click handler shows them.
            var downloadProgressBar = new ProgressBar
            {
                Progress = 0,
                IsVisible = false
            };
            MainStack.Children.Add(downloadProgressBar);
            
            var downloadLabel = new Label
            {
                Text = "",
                IsVisible = false,
                HorizontalTextAlignment = TextAlignment.Center
            };
            MainStack.Children.Add(downloadLabel);

            downloadButton = new Button
            {
                Text = "Скачать отчет"
            };
            // The steps run in order: flush debounced edits, save, force an upload through the
            // server exchange, have the server prepare the PDF, download it, then mark the report
            // complete. The button stays disabled throughout, so a second tap cannot start a
            // parallel run, and each failure path re-enables it.
            downloadButton.Clicked += async (s, args) =>
            {
                // The logging scope wraps every log entry written during this click.
                using var scope = _logger.BeginScope("DownloadButtonClicked");
                _logger.LogInformation("Download button clicked for report {UniqueId}, hash: {hash}", _report.UniqueId,  _report.GetHash());
                try
                {
                    downloadButton.IsEnabled = false;
                    downloadButton.Text = "Скачивание...";
                    downloadLabel.IsVisible = true;
                    downloadLabel.Text = "Загрузка отчета на сервер...";
                    _report.OnReportChanged();

                    _logger.LogInformation("Flushing all pending field changes before download");
                    await FlushAllPendingSavesAsync();

                    _logger.LogInformation("Preparing to download report {UniqueId}, saving latest changes", _report.UniqueId);
                    await _reportsFactory.SaveReportAsync(_report);
                    _logger.LogInformation("Report {UniqueId} saved before download", _report.UniqueId);

                    _logger.LogDebug("Starting ForceUploadReports for report {UniqueId}", _report.UniqueId);
                    var isUploaded = await _serverExchange.ForceUploadReports();
                    _logger.LogDebug("ForceUploadReports completed with result {IsUploaded}", isUploaded);

                    // If the upload fails, the handler stops before the PDF is prepared. The
                    // button gets its text back, and the progress bar was never shown.
                    if (!isUploaded)
                    {
                        await DisplayAlert("Предупреждение",
                            "Ошибка загрузки на сервер.\r\n", "Ок");

                        downloadButton.Text = "Скачать отчет";
                        downloadButton.IsEnabled = true;
                        downloadLabel.IsVisible = false;
                        return;
                    }

                    downloadProgressBar.IsVisible = true;
                    downloadLabel.Text = "Формирование отчета...";

                    // A new HttpClient with a two-minute timeout serves only this run and is
                    // disposed when the handler returns, whether it succeeds or fails.
                    using var httpClient = new HttpClient();
                    httpClient.Timeout = TimeSpan.FromMinutes(2);

                    var fileDownloadService = new FileDownloadService(httpClient, _serverExchange);

                    // Prepare progress arrives as a percentage: 40 sets the bar to 0.4 and the
                    // label to 40%. Each update is posted to the main thread before it touches the
                    // views.
                    var prepareProgress = new Progress<double>(percent =>
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            downloadProgressBar.Progress = percent / 100;
                            downloadLabel.Text = $"Формирование отчета: {percent}%";
                        });
                    });

                    _logger.LogInformation("Start prepare report {UniqueId}, hash: {hash}", _report.UniqueId, _report.GetHash());
                    var fileId = await fileDownloadService.PrepareReport(_report.UniqueId, prepareProgress);
                    // A null file id ends the run after resetting the UI, before any file is named
                    // or downloaded.
                    if (fileId == null)
                    {
                        await DisplayAlert("Ошибка", "Не удалось скачать отчет", "OK");
                        downloadProgressBar.IsVisible = false;
                        downloadLabel.IsVisible = false;
                        downloadButton.Text = "Скачать отчет";
                        downloadButton.IsEnabled = true;
                        return;
                    }

                    // The file name joins the report id with the local time in yyyyMMdd_HHmmss
                    // form, so repeated downloads of one report get different names unless they
                    // fall within the same second.
                    var fileName = $"Report_{_report.UniqueId}_{DateTime.Now:yyyyMMdd_HHmmss}.pdf";
                    // UriSite is joined directly to the path and query with no separator added, so
                    // the form of UriSite decides the final URL.
                    var downloadUrl = _serverExchange.UriSite + "downloadPdf?uid=" + _report.UniqueId;

                    _logger.LogDebug("Starting download from {DownloadUrl} to file {FileName}", downloadUrl, fileName);

                    // Download progress is a fraction, unlike prepare progress: 0.25 sets the bar
                    // to 0.25 and the label to 25%, and the int cast drops any decimals.
                    var progress = new Progress<double>(percent =>
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            downloadProgressBar.Progress = percent;
                            downloadLabel.Text = $"Скачивание отчета: {(int)(percent * 100)}%";
                        });
                    });

                    var filePath = await fileDownloadService.DownloadFileAsync(
                        downloadUrl,
                        fileName,
                        progress);
                    _logger.LogDebug("Download file {FileName}", filePath);
                    // The report is marked Complite and saved only after the file has downloaded.
                    // A failure earlier in the handler leaves the state as it was.
                    _report.State = ReportState.Complite;
                    await _reportsFactory.SaveReportAsync(_report);

                    downloadProgressBar.IsVisible = false;
                    downloadLabel.IsVisible = false;
                    downloadButton.Text = "Скачать отчет";
                    downloadButton.IsEnabled = true;

                    // DisplayActionSheet returns the text of the tapped button. Closing or
                    // dismissing the sheet matches neither choice, so only the navigation below
                    // runs.
                    var action = await DisplayActionSheet("Отчет успешно скачан в папку Загрузки",
                        "Закрыть", null,
                        "Открыть отчет", "Поделиться");

                    if (action == "Открыть отчет")
                    {
                        await fileDownloadService.OpenFileAsync(filePath);
                    }
                    else if (action == "Поделиться")
                    {
                        await fileDownloadService.ShareFileAsync(filePath, "Отчет осмотра");
                    }

                    // A route starting with three slashes is absolute in Shell and replaces the
                    // navigation stack, so the report pages pushed on the way here are removed.
                    await Shell.Current.GoToAsync("///AboutPage");

                    fileDownloadService = null;
                    filePath = null;
                }
                catch (Exception ex)
                {
                    // Any exception from the steps above lands here. That includes opening,
                    // sharing or navigating after the report was already saved as Complite, in
                    // which case the state stays saved. The UI reset is posted to the main thread,
                    // and the alert shows the exception message.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        downloadProgressBar.IsVisible = false;
                        downloadLabel.IsVisible = false;
                        downloadButton.Text = "Скачать отчет";
                        downloadButton.IsEnabled = true;
                    });

                    await DisplayAlert("Ошибка", "Не удалось скачать отчет: " + ex.Message, "OK");
                }
            };
            MainStack.Children.Add(downloadButton);
        }
        else
        {
            downloadButton = new Button
            {
                Text = "Продолжить осмотр",
                Margin = new Thickness(0, 20, 0, 20)
            };
            // Opens a new page for the category that comes after the current one in the ordered
            // list. For the last category, cat stays CategoryType.FinishShort. The push makes this page
            // disappear, which triggers its flush and save.
            downloadButton.Clicked += async (s, args) =>
            {
                // Example: with the ordered list A, B, C and current category B, the loop sets
                // isNext at B and picks C. If the current category is last, or is not in the list,
                // cat keeps FinishShort.
                var isNext = false;
                var cat = CategoryType.FinishShort;
                foreach (var i in Categories.GetCategoryTypesOrdered())
                {
                    if (isNext)
                    {
                        cat = i;
                        break;
                    }

                    if (i == _currentCategory)
                    {
                        isNext = true;
                    }
                }

                Debug.WriteLine($"cat curr: {_currentCategory.ToString()}, Next type: {cat.ToString()}");
                await Navigation.PushAsync(new ReportPage(_report, cat));
            };
            MainStack.Children.Add(downloadButton);

            downloadButton = new Button
            {
                Text = "Завершить осмотр",
                Margin = new Thickness(0, 20, 0, 20),
            };
            downloadButton.Clicked += async (s, args) =>
            {
                // Completing switches the report to the Full type before going to the
                // FinishShort page. In GenButtons, only Tiny reports have their category buttons
                // cut off after History.
                _report.ReportType = ReportType.Full;
                
                await Navigation.PushAsync(new ReportPage(_report, CategoryType.FinishShort));
            };
            MainStack.Children.Add(downloadButton);
        }
        // The scroll back to the top is started but not awaited, so the method returns while it
        // runs; each category opens at its first field.
        _mainScrollView.ScrollToAsync(0, 0, true);
    }

    /// <summary>
    /// Builds one button per category in the ordered list and highlights the one passed in. Each
    /// button's command redraws this page for that button's own category, taken from the foreach
    /// variable, and ignores the command parameter. It then recolors every button in the same list
    /// by comparing its text with that category's name. A separate Clicked handler scrolls the
    /// tapped button to the center of the bar.
    /// </summary>
    private IEnumerable<View> GenButtons(CategoryType category)
    {
        var result = new List<View>();
        foreach (var cat in Categories.GetCategoryTypesOrdered())
        {
            var button = new Button
            {
                Text = Names.CategoryTypeNames()[cat],
                BackgroundColor = Color.FromHex(cat == category ? "96d1ff" : "#2196F3"),
                CommandParameter = cat,
                Command = new Command<CategoryType>(type =>
                {
                    DrawCatWithFields(cat);
                    foreach (var view in result)
                    {
                        if (view is Button b)
                        {
                            b.BackgroundColor =
                                Color.FromHex(b.Text == Names.CategoryTypeNames()[cat] ? "96d1ff" : "#2196F3");
                        }
                    }
                })
            };
            button.Clicked += async (sender, args) =>
            {
                var btn = (Button)sender;
                await ScrollViewTopButtons.ScrollToAsync(btn, ScrollToPosition.Center, true);
            };
            result.Add(button);
            // Tiny reports show category buttons only up to and including History.
            if (_report.ReportType == ReportType.Tiny && cat == CategoryType.History)
            {
                return result;
            }
        }

        return result;
    }

    /// <summary>
    /// The FinishShort page has no top bar. For any other category the horizontal stack is created
    /// once and refilled on each call.
    /// </summary>
    public void GetTopScroll(CategoryType category)
    {
        // FinishShort clears the bar's content but keeps _scrollStackButtons for later calls.
        if (category == CategoryType.FinishShort)
        {
            ScrollViewTopButtons.Content = null;
            return;
        }

        _scrollStackButtons ??= new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
        };

        
        // The buttons are generated before the old ones are cleared, and the stack is reattached,
        // so the bar shows only this call's set.
        var buttons =  GenButtons(category);
        _scrollStackButtons.Children.Clear();
        ScrollViewTopButtons.Content = _scrollStackButtons;
        foreach (var btn in buttons)
        {
            _scrollStackButtons.Add(btn);
            // GenButtons adds only Button instances, so the casts hold. The current category's
            // button is found by matching its text against the category name.
            if (((Button)btn).Text == Names.CategoryTypeNames()[category])
            {
                // The delay gives the layout time to measure the new buttons, so the current one
                // can be scrolled into the center. The wait runs on a thread-pool thread, the
                // scroll on the main thread.
                Task.Run(async () =>
                {
                    await Task.Delay(500);
                    await MainThread.InvokeOnMainThreadAsync(() => ScrollViewTopButtons.ScrollToAsync((Button)btn, ScrollToPosition.Center, false));
                });
            }
        }
    }

    /// <summary>
    /// Returns a new dictionary of implicit styles, one for each control type, added without keys.
    /// Each style sets black text and font size 20 through the same two properties. The constructor
    /// assigns the result to this page's Resources.
    /// </summary>
    public static ResourceDictionary GetStyles()
    {
        var resourceDictionary = new ResourceDictionary();

        var labelStyle = new Style(typeof(Label))
        {
            Setters =
            {
                new Setter
                {
                    Property = Label.TextColorProperty, Value = Colors.Black
                },
                new Setter
                {
                    Property = Label.FontSizeProperty, Value = 20
                }
            }
        };
        resourceDictionary.Add(labelStyle);

        var entryStyle = new Style(typeof(Entry))
        {
            Setters =
            {
                new Setter
                {
                    Property = Label.TextColorProperty, Value = Colors.Black
                },
                new Setter
                {
                    Property = Label.FontSizeProperty, Value = 20
                }
            }
        };
        resourceDictionary.Add(entryStyle);

        var editorStyle = new Style(typeof(Editor))
        {
            Setters =
            {
                new Setter
                {
                    Property = Label.TextColorProperty, Value = Colors.Black
                },
                new Setter
                {
                    Property = Label.FontSizeProperty, Value = 20
                }
            }
        };
        resourceDictionary.Add(editorStyle);

        var datePickerStyle = new Style(typeof(DatePicker))
        {
            Setters =
            {
                new Setter
                {
                    Property = Label.TextColorProperty, Value = Colors.Black
                },
                new Setter
                {
                    Property = Label.FontSizeProperty, Value = 20
                }
            }
        };
        resourceDictionary.Add(datePickerStyle);

        var pickerStyle = new Style(typeof(Picker))
        {
            Setters =
            {
                new Setter
                {
                    Property = Label.TextColorProperty, Value = Colors.Black
                },
                new Setter
                {
                    Property = Label.FontSizeProperty, Value = 20
                }
            }
        };
        resourceDictionary.Add(pickerStyle);
        return resourceDictionary;
    }

    // ReSharper disable once UnusedMember.Local
    private void CalcRating()
    {
        // Replaces the title set by ReportPage_Appearing with a fixed label followed by the
        // report's calculated rating.
        Title = "Оценка авто: " + _report.CalculateRating();
    }
}
