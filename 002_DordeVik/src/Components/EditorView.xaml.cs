/*
 * Shows a caption and a multi-line editor for one report field. Each text change is copied into
 * the field model and passed to a debounced saver, which is set up with an 800 ms delay and
 * persists the field through the reports factory. The saver is seeded with the starting value
 * before any edit arrives.
 */
using DordeVik.Helpers.Debouncer;
using DordeVik.Interfaces;
using CaltaLix.Data.Lang;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;

namespace DordeVik.Components;

public partial class EditorView : ContentView
{
    private readonly IReportsFactory _reportsFactory;
    private readonly FieldModel _field;
    private readonly ReportModel _report;

    // Экземпляр дебаунсера для сохранения значений
    private readonly DebouncedFieldSaver _debouncedSaver;

    /// <summary>
    /// The field and report are shared references, so edits change the caller's field model
    /// directly.
    /// </summary>
    public EditorView(FieldModel field, ReportModel report)
    {
        _reportsFactory = App.GetService<IReportsFactory>();
        _field = field;
        _report = report;
        InitializeComponent();

        LabelCaption.Text = Names.GetName(field.FieldId);
        EditorText.Text = field.Value ?? "";

        EditorText.TextChanged += EntryTextOnTextChanged;
        
        // Инициализируем дебаунсер
        _debouncedSaver = new DebouncedFieldSaver(
            async (value) => 
            {
                // The lambda ignores its value argument and saves _field, whose Value the change
                // handler has already set before requesting the debounced save.
                await _reportsFactory.SaveReportFieldAsync(_report, _field);
            }, 
            TimeSpan.FromMilliseconds(800),
            field.FieldId.ToString());
        
        // Инициализируем с текущим значением чтобы не было ложных сохранений
        _debouncedSaver.InitializeHash(field.Value);
    }

    private void EntryTextOnTextChanged(object? sender, TextChangedEventArgs e)
    {
        // Обновляем модель
        _field.Value = e.NewTextValue;
        // Сохраняем с дебаунсом
        _debouncedSaver.SaveWithDebounce(e.NewTextValue);
    }
    
    /// <summary>
    /// Exposes the saver created in the constructor to the code that owns this view.
    /// </summary>
    public DebouncedFieldSaver DebouncedSaver => _debouncedSaver;
}
