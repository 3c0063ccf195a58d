/*
 * Shows a field as three toggleable choices, each with a label and an image, and stores the
 * field's value as the JSON of a Choice3. The Data setter is the one place that redraws the
 * images, writes the serialized result back to the field and raises DataChanged. Each tap handler
 * flips one flag, reassigns Data to run that setter, then saves the field through the reports
 * factory.
 */
using DordeVik.Interfaces;
using CaltaLix.Data.Lang;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using Newtonsoft.Json;

namespace DordeVik.Components;

public partial class Multiselect3ChoiceView
{
    private readonly IReportsFactory _reportsFactory;
    private readonly FieldModel _field;
    private readonly ReportModel _report;
    public event EventHandler<Choice3> DataChanged = (_, _) => { };


    public Multiselect3ChoiceView(FieldModel field, ReportModel report)
    {
        _reportsFactory = App.GetService<IReportsFactory>();
        _field = field;
        _report = report;
        InitializeComponent();
        // This must come after InitializeComponent and after _field is set, because the setter
        // updates the images and reads _field. A null or empty stored value deserializes to null,
        // which the setter replaces with a new Choice3.
        Data = JsonConvert.DeserializeObject<Choice3>(field.Value ?? "");
        Label1.Text = Names.MultiValues()[field.InputType()][0].Item1;
        Label2.Text = Names.MultiValues()[field.InputType()][1].Item1;
        Label3.Text = Names.MultiValues()[field.InputType()][2].Item1;
        Label.Text = Names.GetName(field.FieldId);
    }

    private Choice3 _data = new();

    public Choice3 Data
    {
        get => _data;
        set
        {
            _data = value ?? new Choice3();
            Image1.Source = Multiselect.MultiselectHelper.GetImageName(Names.MultiValues()[_field.InputType()][0].Item2, _data.Ch1);
            Image2.Source = Multiselect.MultiselectHelper.GetImageName(Names.MultiValues()[_field.InputType()][1].Item2, _data.Ch2);
            Image3.Source = Multiselect.MultiselectHelper.GetImageName(Names.MultiValues()[_field.InputType()][2].Item2, _data.Ch3);
            _field.Value = Result;
            DataChanged.Invoke(this, value);
        }
    }

    public string Result => JsonConvert.SerializeObject(Data);

    private async void ClickGestureRecognizer1_OnClicked(object sender, EventArgs e)
    {
        Data.Ch1 = !Data.Ch1;
        // Reassigning the same object is what refreshes the image, updates _field.Value and fires
        // DataChanged. Flipping Ch1 alone does none of that.
        Data = Data;
        await _reportsFactory.SaveReportFieldAsync(_report, _field);
    }

    private async void ClickGestureRecognizer2_OnClicked(object sender, EventArgs e)
    {
        Data.Ch2 = !Data.Ch2;
        Data = Data;
        await _reportsFactory.SaveReportFieldAsync(_report, _field);
    }

    private async void ClickGestureRecognizer3_OnClicked(object sender, EventArgs e)
    {
        Data.Ch3 = !Data.Ch3;
        Data = Data;
        await _reportsFactory.SaveReportFieldAsync(_report, _field);
    }
}
