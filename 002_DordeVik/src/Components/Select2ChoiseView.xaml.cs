/*
 * A tappable Yes/No choice for one report field. The constructor reads the field's stored JSON
 * into Data and labels both options from Names lookups. Each tap toggles Data, writes the
 * serialized choice back into the field and saves it through the reports factory. The Data setter
 * updates both images and raises DataChanged on every assignment.
 */
using DordeVik.Interfaces;
using CaltaLix.Data.Lang;
using CaltaLix.Models.Types;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;

namespace DordeVik.Components;

public partial class Select2ChoiseView : ContentView
{
    /// <summary>
    /// The empty delegate means DataChanged can be invoked without a null check, even when nothing
    /// has subscribed.
    /// </summary>
    public event EventHandler<SelectYesNo> DataChanged = delegate {  };
    private readonly IReportsFactory _reportsFactory;
    private readonly FieldModel _field;
    private readonly ReportModel _report;

    public Select2ChoiseView(FieldModel field, ReportModel report)
    {
        _reportsFactory = App.GetService<IReportsFactory>();

        _field = field;
        _report = report;

        // InitializeComponent must run before Data is assigned, because the setter touches Image1
        // and Image2.
        InitializeComponent();

        // An empty or whitespace value is replaced by serialized None, so the field is written
        // back even if never tapped.
        if (string.IsNullOrWhiteSpace(field.Value))
            field.Value = JsonConvert.SerializeObject(SelectYesNo.None);
        
        // Unparseable stored text falls back to None without rewriting field.Value.
        try
        {
            Data = JsonConvert.DeserializeObject<SelectYesNo>(field.Value);
        }
        catch (Exception)
        {
            Data = SelectYesNo.None;
        }

        // Both captions come from Item1 of the first and second entries listed for this field's
        // input type.
        Label1.Text = Names.MultiValues()[field.InputType()][0].Item1;
        Label2.Text = Names.MultiValues()[field.InputType()][1].Item1;

        Label.Text = Names.GetName(field.FieldId);
    }

    private SelectYesNo _data;

    public SelectYesNo Data
    {
        get => _data;

        set
        {
            _data = value;

            // Only one image can be coloured at a time, and None leaves both grey.
            Image1.Source = _data == SelectYesNo.Yes ? "ok_green.png" : "ok_grey.png";
            Image2.Source = _data == SelectYesNo.No ? "cross_red.png" : "cross_grey.png";
            
            DataChanged(this, value);
        }
    }

    /// <summary>
    /// Uses the same JSON format that is written into field.Value.
    /// </summary>
    public string Result => JsonConvert.SerializeObject(Data);

    private async void ClickGestureRecognizer1_OnClicked(object sender, EventArgs e)
    {
        // Toggles: tapping Yes when already Yes clears to None.
        Data = Data == SelectYesNo.Yes ? SelectYesNo.None : SelectYesNo.Yes;
        
        // The field is updated before the save so that the saved field carries the new choice.
        _field.Value = JsonConvert.SerializeObject(_data);
        
        await _reportsFactory.SaveReportFieldAsync(_report, _field);
    }

    private async void ClickGestureRecognizer2_OnClicked(object sender, EventArgs e)
    {
        // Mirrors the Yes handler: tapping No when the value is already No clears it to None.
        Data = Data == SelectYesNo.No ? SelectYesNo.None : SelectYesNo.No;
        
        _field.Value = JsonConvert.SerializeObject(_data);
        
        await _reportsFactory.SaveReportFieldAsync(_report, _field);
    }
}
