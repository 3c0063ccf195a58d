/*
 * Lets the user pick a car brand and then one of its models from one list, bound as ListData,
 * under two text entries. Brand typing is debounced and filters a brand list cached once for all
 * instances; focusing the model entry maps the brand text to a known key and switches the list to
 * that brand's models. Tapping an item either fills the brand and moves focus to the model entry,
 * or fills the model and raises Selected. _isProgrammaticChange silences the text handlers during
 * the view's own text writes, and _isEditBrand records which entry the list currently serves.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using DordeVik.Data;
using DordeVik.Helpers.Debouncer;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Extensions.Logging;
using DordeVik.Services;

namespace DordeVik.Components.BrandModel;

public partial class BrandModelView : ContentView
{
    /// <summary>
    /// The view fills this collection by clearing it and re-adding items, and never assigns a new
    /// instance itself.
    /// </summary>
    public ObservableCollection<string> ListData { get; set; } = [];

    /// <summary>
    /// Starting with an empty delegate lets OnItemTapped raise the event without a null check when
    /// nobody has subscribed.
    /// </summary>
    public event EventHandler<(string Brand, string Model)> Selected = delegate { };
    
    public ICommand BrandClear { get => this._brandClear; }
    public ICommand ModelClear { get => this._modelClear; }
    public ICommand LoadMoreCommand { get => null; }
    public string Brand { get; private set; } = "";
    public string Model { get; private set; } = "";
    
    private readonly Command _brandClear;
    private readonly Command _modelClear;
    private readonly Debouncer _brandDebouncer;
    private readonly Debouncer _modelDebouncer;
    private readonly ILogger<BrandModelView> _logger;
    /// <summary>
    /// True while the list shows brands, so a tap fills the brand entry; false while it shows
    /// models of the current brand.
    /// </summary>
    private bool _isEditBrand = true;
    private bool _isUpdating;
    /// <summary>
    /// Set around the view's own Text assignments so both TextChanged handlers return at once
    /// instead of refiltering the list.
    /// </summary>
    private bool _isProgrammaticChange;
    
    private readonly CarsService _cars;
    /// <summary>
    /// Static, so every instance shares one brand list, built from the keys of GetCarsModels under
    /// the double-checked lock in the constructor.
    /// </summary>
    private static List<string> _allBrands;
    private static readonly Lock Lock = new Lock();

    public BrandModelView(string brand, string model)
    {
        this._logger = App.GetService<LoggingService>().CreateLogger<BrandModelView>();
        this._cars = App.GetService<CarsService>();
        this.InitializeComponent();
        
        // Создаем debouncer'ы с задержкой 150ms
        this._brandDebouncer = new Debouncer(TimeSpan.FromMilliseconds(150));
        this._modelDebouncer = new Debouncer(TimeSpan.FromMilliseconds(150));
        // The model text is cleared first and without the flag, so the model handler reacts to it;
        // clearing the brand then reloads all brands after the debounce delay.
        this._brandClear = new Command(() =>
        {
            this.EntryModel.Text = "";
            this.EntryBrand.Text = "";
        });
        // Flagged, so the list keeps its current models instead of being refiltered.
        this._modelClear = new Command(() =>
        {
            this._isProgrammaticChange = true;
            this.EntryModel.Text = "";
            this._isProgrammaticChange = false;
        });
        if (_allBrands == null)
        {
            lock (Lock)
            {
                if (_allBrands == null)
                {
                    _allBrands = this._cars.GetCarsModels.Keys.ToList();
                }
            }
        }
        
        // Устанавливаем BindingContext ДО установки значений в Entry
        this.BindingContext = this;
        
        // With no initial brand the list starts with all brands; otherwise it stays empty until
        // the brand entry gets focus.
        if (string.IsNullOrEmpty(brand))
        {
            this.UpdateListData(_allBrands);
        }

        this._isProgrammaticChange = true;
        this.EntryBrand.Text = brand ?? "";
        this.EntryModel.Text = model ?? "";
        this._isProgrammaticChange = false;
        
        // Focus is set after a delay on the main thread; focusing runs EntryBrand_OnFocused, which
        // fills the list filtered by the initial brand.
        Task.Run(async () =>
        {
            await Task.Delay(300);
            MainThread.BeginInvokeOnMainThread(() => this.EntryBrand.Focus());
        });
    }

    /// <summary>
    /// Resetting SelectedItem to null lets the same item be tapped twice; the change event this
    /// raises has an empty selection and is skipped by the count check.
    /// </summary>
    private void MyCollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (e.CurrentSelection.Count > 0)
        {
            object obj = e.CurrentSelection.FirstOrDefault();
            if (obj != null)
                this.OnItemTapped(obj as string);
        }
        ((CollectionView)sender).SelectedItem = null;
    }
    
    private void OnItemTapped(string item)
    {
        if (this._isEditBrand)
        {
            this._isProgrammaticChange = true;
            this.EntryBrand.Text = item;
            this._isProgrammaticChange = false;
            
            // Устанавливаем focus не мгновенно, с задержкой, чтобы в коллекцию попали данные для Model
            Task.Run(async () =>
            {
                await Task.Delay(50);
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Flagged, so the model handler does not filter; the Focus call then runs
                    // EntryModel_OnFocused, which loads the chosen brand's models.
                    this._isProgrammaticChange = true;
                    this.EntryModel.Text = "";
                    this._isProgrammaticChange = false;
                    this.EntryModel.Focus();
                });
            });

        }
        else
        {
            // При выборе модели устанавливаем модель и сообщаем о выборе
            this._isProgrammaticChange = true;
            this.EntryModel.Text = item;
            this._isProgrammaticChange = false;
            // Brand and Model are written only here, so they hold the last completed pick, not
            // text still being typed.
            this.Model = item;
            this.Brand = this.EntryBrand.Text;
            this.Selected(this, (this.Brand, this.Model));
        }
    }

    private void EntryBrand_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        // Игнорируем программные изменения текста
        if (this._isProgrammaticChange)
        {
            this._logger.LogInformation("Programmatic change ignored");
            return;
        }
        
        // Typing in the brand entry always returns the list to brand mode.
        this._isEditBrand = true;
        // Захватываем значение текста
        var searchText = e.NewTextValue ?? "";
        
        // Debounce: ждем 150ms после последнего изменения текста
        this._brandDebouncer.Debounce(() =>
        {
            // Выполняем в UI потоке
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var sw = Stopwatch.StartNew();
                this._logger.LogInformation("Text changed (debounced): {NewTextValue}", searchText);
                if (string.IsNullOrEmpty(searchText))
                {
                    this.UpdateListData(_allBrands);
                }
                else
                {
                    // Case-insensitive substring match, so "bm" keeps "BMW".
                    this.UpdateListData(_allBrands.Where(z => z.Contains(searchText, StringComparison.OrdinalIgnoreCase)));
                }
                this._logger.LogInformation("Elapsed time: {ElapsedMilliseconds} ms", sw.ElapsedMilliseconds);
            });
        });
    }

    /// <summary>
    /// Unlike typing, focus refills the list at once with no debounce.
    /// </summary>
    private void EntryBrand_OnFocused(object sender, FocusEventArgs e)
    {
        this._logger.LogInformation("focused");
        var sw = Stopwatch.StartNew();
        this._isEditBrand = true;
        var searchText = this.EntryBrand.Text ?? "";
        if (string.IsNullOrEmpty(searchText))
        {
            this.UpdateListData(_allBrands);
        }
        else
        {
            this.UpdateListData(_allBrands.Where(z => z.Contains(searchText, StringComparison.OrdinalIgnoreCase)));
        }
        this._logger.LogInformation("Elapsed time: {ElapsedMilliseconds} ms", sw.ElapsedMilliseconds);
    }

    private void EntryModel_OnFocused(object sender, FocusEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(this.EntryBrand.Text))
            return;
        // A case-insensitive match replaces the brand text with the key's stored spelling, so the
        // indexer below gets that exact key; an unknown brand sends focus back and leaves brand
        // mode on.
        if (_cars.GetCarsModels.Keys.Any(z => string.Equals(z, this.EntryBrand.Text, StringComparison.OrdinalIgnoreCase)))
        {
            this._isProgrammaticChange = true;
            this.EntryBrand.Text = _cars.GetCarsModels.Keys.First(z => string.Equals(z, this.EntryBrand.Text, StringComparison.OrdinalIgnoreCase));
            this._isProgrammaticChange = false;
        }
        else
        {
            this.EntryBrand.Focus();
            return;
        }
        this._isEditBrand = false;
        this.UpdateListData(this._cars.GetCarsModels[this.EntryBrand.Text]);
    }

    private void EntryModel_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        // Игнорируем программные изменения текста
        if (this._isProgrammaticChange)
        {
            this._logger.LogInformation("Model programmatic change ignored");
            return;
        }
        
        // Only typing into the focused model entry switches the list to model mode.
        if (this.EntryModel.IsFocused)
            this._isEditBrand = false;
        // An empty brand clears the list directly; a brand that is not an exact key leaves the
        // list unchanged.
        if (string.IsNullOrWhiteSpace(this.EntryBrand.Text))
        {
            this.ListData.Clear();
        }
        else if (this._cars.GetCarsModels.ContainsKey(this.EntryBrand.Text))
        {
            // Захватываем значение текста
            var searchText = e.NewTextValue ?? "";
            
            if (string.IsNullOrEmpty(searchText))
            {
                this.UpdateListData(this._cars.GetCarsModels[this.EntryBrand.Text]);
            }
            else
            {
                this.UpdateListData(this._cars.GetCarsModels[this.EntryBrand.Text].Where(m => m.Contains(searchText, StringComparison.OrdinalIgnoreCase)));
            }
        }
    }

    /// <summary>
    /// Shows at most the first 100 items of newData; a call arriving while another update runs is
    /// dropped, not queued.
    /// </summary>
    private void UpdateListData(IEnumerable<string> newData)
    {
        if (newData == null) return;
        
        if (_isUpdating)
        {
            return;
        }

        _isUpdating = true;
        try
        {
            var sw = Stopwatch.StartNew();
            var dataList = newData.ToList();
            _logger.LogInformation("ToList took {Ms}ms, count: {Count}", sw.ElapsedMilliseconds, dataList.Count);
            
            // Nothing to show and nothing shown, so the collection is left alone.
            if (ListData.Count == 0 && dataList.Count == 0) return;
            
            // Проверяем, отличаются ли данные - только для небольших списков
            var newDisplayData = dataList.Take(100).ToList();
            // The equality check runs only for fewer than 50 items: 30 identical items skip the
            // rebuild, 60 identical items are rebuilt anyway.
            if (newDisplayData.Count < 50 && ListData.Count == newDisplayData.Count && ListData.SequenceEqual(newDisplayData))
            {
                _logger.LogInformation("Lists are equal, skipping update");
                return;
            }
            
            sw.Restart();
            ListData.Clear();
            foreach (var item in newDisplayData)
            {
                ListData.Add(item);
            }
            _logger.LogInformation("UI update took {Ms}ms", sw.ElapsedMilliseconds);
            
            // Only logged; items past the first 100 are never added to the list.
            if (dataList.Count > 100)
            {
                _logger.LogInformation("Showing {DisplayCount} of {TotalCount} items", 
                    100, dataList.Count);
            }
        }
        finally
        {
            // Runs on the early returns inside the try too, so the guard never stays set.
            _isUpdating = false;
        }
    }
}
