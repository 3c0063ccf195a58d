/*
 * Single-line version of the field editor: a caption plus an entry that uses a keyboard chosen by
 * the caller. Each change can pass through a checker registered for the field id. The resulting
 * text is written to the entry and the field model, a debounced save is scheduled through the
 * reports factory, and the final text is raised as this view's own TextChanged event.
 */
using DordeVik.Helpers.Debouncer;
using DordeVik.Interfaces;
using CaltaLix.Data.Lang;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using CaltaLix.Data;

namespace DordeVik.Components;

public partial class EntryView : ContentView
{
    private readonly IReportsFactory _reportsFactory;
    private readonly FieldModel _field;
    private readonly ReportModel _report;

    // Экземпляр дебаунсера для сохранения значений
    private readonly DebouncedFieldSaver _debouncedSaver;

    /// <summary>
    /// Starts with an empty handler so the Invoke call below works with no subscribers.
    /// </summary>
    public event EventHandler<string> TextChanged = (a, b) => { };

    public EntryView(FieldModel field, ReportModel report, Keyboard keyboard)
    {
        _reportsFactory = App.GetService<IReportsFactory>();
        _field = field;
        _report = report;
        InitializeComponent();

        LabelCaption.Text = Names.GetName(field.FieldId);
        EntryText.Text = field.Value ?? "";
        EntryText.Keyboard = keyboard;

        EntryText.TextChanged += EntryTextOnTextChanged;
        
        // Инициализируем дебаунсер
        _debouncedSaver = new DebouncedFieldSaver(
            async (value) => 
            {
                await _reportsFactory.SaveReportFieldAsync(_report, _field);
            }, 
            TimeSpan.FromMilliseconds(800),
            _field.FieldId.ToString());
        
        // Инициализируем с текущим значением чтобы не было ложных сохранений
        _debouncedSaver.InitializeHash(field.Value);
    }

    private void EntryTextOnTextChanged(object? sender, TextChangedEventArgs e)
    {
        string value = e.NewTextValue;
        // Checkers are keyed by field id; fields with no checker keep the raw typed text.
        if (FieldChecker.Checkers.ContainsKey(_field.FieldId))
        {
            var result = FieldChecker.Checkers[_field.FieldId].Invoke(value, _field);
            if (result.SetReturnValue)
                value = result.Value;
            // If SetReturnValue is false, the checker's value is dropped and the typed text is
            // written back unchanged. Either way, the entry shows the same text that goes into the
            // model.
            EntryText.Text = value;
        }
        // Обновляем модель
        _field.Value = value;
        // Сохраняем с дебаунсом
        _debouncedSaver.SaveWithDebounce(value);
        // Subscribers get the checked value, after the model update and the save request.
        TextChanged.Invoke(this, value);
    }
    
    public DebouncedFieldSaver DebouncedSaver => _debouncedSaver;
}
