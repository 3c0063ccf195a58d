/*
 * A yes/no field control that shows two tappable images, starts from the field's stored value and
 * saves each change to the report at once. Tapping either image sets its answer, or clears it to
 * None when that answer is already chosen. The Data setter keeps the images and the DataChanged
 * event in step with the value.
 */
using System.Diagnostics.CodeAnalysis;
using DordeVik.Interfaces;
using CaltaLix.Data.Lang;
using CaltaLix.Interfaces;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using Microsoft.Maui.Controls;
using CaltaLix.Models.Types;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace DordeVik.Components;

/// <summary>
/// Компонент данных ДА\НЕТ
/// </summary>
public partial class SelectYesNoView : ContentView
{
    /// <summary>
    /// Фабрика отчётов
    /// </summary>
    private readonly IReportsFactory _reportsFactory;
    
    /// <summary>
    /// Starts with an empty handler so the setter can raise the event without a null check when
    /// nobody has subscribed.
    /// </summary>
    public event EventHandler<SelectYesNo> DataChanged = delegate { };

    private SelectYesNo _data = SelectYesNo.No;

    public SelectYesNoView(FieldModel field, ReportModel report)
    {
        _reportsFactory = App.GetService<IReportsFactory>();
        InitializeComponent();
        // Assigning through the property draws the images and raises DataChanged during
        // construction, before outside code can subscribe.
        Data = SelectYesNoFabric.FromString(field.Value);
        Label.Text = Names.GetName(field.FieldId);


        var tapGestureYes = new TapGestureRecognizer
        {
            Command = new Command(async void () =>
            {
               
                // Toggle: Yes when already Yes becomes None, and anything else becomes Yes.
                Data = Data == SelectYesNo.Yes ? SelectYesNo.None : SelectYesNo.Yes;
                // Serializes _data, which the setter has just updated, so the stored value matches
                // what is shown.
                field.Value = JsonConvert.SerializeObject(_data);
                await _reportsFactory.SaveReportFieldAsync(report, field);
            }
            )
        };
        ImageYes.GestureRecognizers.Add(tapGestureYes);
        
        var tapGestureNo = new TapGestureRecognizer
        {
            Command = new Command(async void () =>
                {
                    Data = Data == SelectYesNo.No ? SelectYesNo.None : SelectYesNo.No;
                    field.Value = JsonConvert.SerializeObject(_data);
                    await _reportsFactory.SaveReportFieldAsync(report, field);
                }
            )
        };
        ImageNo.GestureRecognizers.Add(tapGestureNo);
    }


    public SelectYesNo Data
    {
        get => _data;

        set
        {
            _data = value;
            // Each case sets both images, so the other answer's highlight is always cleared.
            switch (value)
            {
                case SelectYesNo.None:
                    ImageNo.Source = "cross_grey.png";
                    ImageYes.Source = "ok_grey.png";
                    break;
                case SelectYesNo.Yes:
                    ImageNo.Source = "cross_grey.png";
                    ImageYes.Source = "ok_green.png";
                    break;
                case SelectYesNo.No:
                    ImageYes.Source = "ok_grey.png";
                    ImageNo.Source = "cross_red.png";
                    break;
                default:
                    // An undefined enum value throws after _data has already been assigned,
                    // leaving the images unchanged.
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }

            // Raised on every assignment, including one that repeats the current value.
            DataChanged(this, value);
        }
    }
}
