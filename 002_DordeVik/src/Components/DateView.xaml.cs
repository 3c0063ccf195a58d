/*
 * Shows one date field of a report with its caption, loads the stored text into a nullable date
 * picker, and on each selection writes the date back to the field and saves that field through the
 * reports factory in the background.
 */
#region

using DordeVik.Interfaces;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using Microsoft.Extensions.Logging;

#endregion

namespace DordeVik.Components;

public partial class DateView : ContentView
{
    private readonly CaltaLix.Models.Field.FieldModel _field;
    private readonly IReportsFactory _reportsFactory;
    private readonly CaltaLix.Models.Report.ReportModel _report;

    public DateView(FieldModel field, CaltaLix.Models.Report.ReportModel report)
    {
        _reportsFactory = App.GetService<IReportsFactory>();

        _field = field;
        _report = report;

               InitializeComponent();

        LabelCaption.Text = CaltaLix.Data.Lang.Names.GetName(field.FieldId);
        DatePicker.HorizontalOptions = LayoutOptions.EndAndExpand;
        DatePicker.NullableDate = null;
        // A value that is null or that DateTime.TryParse rejects leaves the picker without a date;
        // this includes the empty string written when no date is chosen.
        if (field.Value == null)
            DatePicker.NullableDate = null;
        else if (DateTime.TryParse(field.Value, out var result))
            DatePicker.NullableDate = result;

        DatePicker.DateSelected += DatePickerOnDateSelected;
    }

    private void DatePickerOnDateSelected(object? sender, DateChangedEventArgs e)
    {
        _field.Value = !DatePicker.NullableDate.HasValue ? "" : DatePicker.NullableDate.Value.ToString("d");
        _ = Task.Run(async () => { await _reportsFactory.SaveReportFieldAsync(_report, _field); });
    }
}
