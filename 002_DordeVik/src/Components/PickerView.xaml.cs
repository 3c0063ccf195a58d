/*
 * Shows one report field as a picker. Its choices come from Names.PickerValues for the field's id,
 * and the stored value is preselected. Each selection change stores the chosen text in the field
 * and saves it.
 */
using CaltaLix.Data.Lang;

namespace DordeVik.Components;

public partial class PickerView
{
    #region Data

    private readonly Interfaces.IReportsFactory _reportsFactory;

    private readonly CaltaLix.Models.Field.FieldModel _field;

    private readonly CaltaLix.Models.Report.ReportModel _report;

    #endregion


    public PickerView(CaltaLix.Models.Field.FieldModel field, CaltaLix.Models.Report.ReportModel report)
    {
        _reportsFactory = App.GetService<Interfaces.IReportsFactory>();
        _field = field;
        _report = report;


        InitializeComponent();

        LabelCaption.Text = Names.GetName(field.FieldId);

        if (Names.PickerValues.TryGetValue(field.FieldId, out var pickerValue))
        {
            foreach (var t in pickerValue)
            {
                Picker.Items.Add(t);
            }
        }

        Picker.SelectedItem = _field.Value;
        // The handler is attached after the initial selection, so preselecting the stored value
        // does not trigger a save.
        Picker.SelectedIndexChanged += PickerOnSelectedIndexChanged;

    }
    

    private void PickerOnSelectedIndexChanged(object? sender, EventArgs e)
    {
        // With no selection, the field's value becomes null.
        _field.Value = Picker.SelectedItem?.ToString();
        // The handler does not await this save, so it returns before the save finishes.
        Task.Run(async () => { await _reportsFactory.SaveReportFieldAsync(_report, _field); });
    }
}
