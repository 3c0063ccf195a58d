/*
 * Shows a two-option toggle for a report field and keeps both flags as JSON in the field's Value.
 * The constructor loads the stored JSON and takes captions and image names from Names, keyed by
 * the field's input type. Each tap flips one flag and reassigns Data, whose setter redraws both
 * images, writes the JSON back into the field and raises DataChanged; the field is then saved
 * through the reports factory.
 */
using CaltaLix.Data;
using CaltaLix.Data.Lang;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using Newtonsoft.Json;

namespace DordeVik.Components;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Multiselect2ChoiseView : ContentView
{
    /// <summary>
    /// The empty default handler lets the setter call Invoke without a null check.
    /// </summary>
    public event EventHandler<Choise2> DataChanged = (_, _) => { };

    private readonly Interfaces.IReportsFactory _reportsFactory;
    readonly FieldModel _field;
    readonly ReportModel _report;

    public Multiselect2ChoiseView(FieldModel field, ReportModel report)
    {
        _reportsFactory = App.GetService<Interfaces.IReportsFactory>();
        _field = field;
        _report = report;
        
        InitializeComponent();

        // This must follow InitializeComponent because the setter updates Image1 and Image2; a
        // null stored Value is read as an empty string.
        Data = JsonConvert.DeserializeObject<Choise2>(field.Value ?? "");

        Label1.Text = Names.MultiValues()[field.InputType()][0].Item1;
        Label2.Text = Names.MultiValues()[field.InputType()][1].Item1;
        Label.Text = Names.GetName(field.FieldId);
    }

    Choise2 _data = new Choise2();

    public Choise2 Data
    {
        set
        {
            _data = value ?? new Choise2();            
            Image1.Source = Components.Multiselect.MultiselectHelper.GetImageName(Names.MultiValues()[_field.InputType()][0].Item2, _data.Ch1);
            Image2.Source = Components.Multiselect.MultiselectHelper.GetImageName(Names.MultiValues()[_field.InputType()][1].Item2, _data.Ch2);   
            _field.Value = Result;        
            DataChanged.Invoke(this, value); 
        }
        get => _data; 
    }
    
    public string Result => JsonConvert.SerializeObject(Data);

    async void ClickGestureRecognizer1_OnClicked(object sender, EventArgs e)
    {
        Data.Ch1 = !Data.Ch1;
        // Assigning Data to itself runs the setter; flipping Ch1 alone would leave the image, the
        // field Value and listeners unchanged.
        Data = Data;        
        await _reportsFactory.SaveReportFieldAsync(_report, _field);
    }

    async void ClickGestureRecognizer2_OnClicked(object sender, EventArgs e)
    {
        Data.Ch2 = !Data.Ch2;
        Data = Data;        
        await _reportsFactory.SaveReportFieldAsync(_report, _field);
    }
}
