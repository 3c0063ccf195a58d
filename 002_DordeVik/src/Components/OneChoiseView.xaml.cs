/*
 * Shows one report field as an on/off toggle. The field's stored JSON boolean is read, with a
 * blank value taken as false, and shown as a label and a state image. Each click flips the value,
 * writes it back to the field as JSON and saves the field through the report factory.
 */
using CaltaLix.Models.Field;

namespace DordeVik.Components;

public partial class OneChoiseView
{
    #region Data

    private readonly Interfaces.IReportsFactory _reportsFactory;

    private readonly CaltaLix.Models.Field.FieldModel _field;

    private readonly CaltaLix.Models.Report.ReportModel _report;
    private bool _data;

    public event EventHandler<bool> DataChanged = (_, _) => { };

    #endregion



    public OneChoiseView(CaltaLix.Models.Field.FieldModel field, CaltaLix.Models.Report.ReportModel report)
    {
        _reportsFactory = App.GetService<Interfaces.IReportsFactory>();
        _field = field;
        _report = report;

        InitializeComponent();

        if (string.IsNullOrWhiteSpace(field.Value))
        {
            field.Value = "false";
        }
        // Setting Data updates Image1 and raises DataChanged, so this must run after
        // InitializeComponent has created the image.
        Data = Newtonsoft.Json.JsonConvert.DeserializeObject<bool>(field.Value);

        Label1.Text = CaltaLix.Data.Lang.Names.MultiValues()[field.InputType()][0].name;
        Label.Text = CaltaLix.Data.Lang.Names.GetName(field.FieldId);
    }

    public bool Data
    {
        set
        {
            // The image is picked from the first MultiValues entry for the field's input type and
            // varies with the true or false state.
            Image1.Source = Multiselect.MultiselectHelper.GetImageName(CaltaLix.Data.Lang.Names.MultiValues()[_field.InputType()][0].image, value);
            _data = value;
            DataChanged.Invoke(this, value);
        }
        get => _data;
    }

    public string Result => Newtonsoft.Json.JsonConvert.SerializeObject(Data);

    private async void ClickGestureRecognizer1_OnClicked(object sender, EventArgs e)
    {
        Data = !_data;
        // The field is updated before the save, so the saved field carries the new "true" or
        // "false" text.
        _field.Value = Result;
        await _reportsFactory.SaveReportFieldAsync(_report, _field);
    }

}
