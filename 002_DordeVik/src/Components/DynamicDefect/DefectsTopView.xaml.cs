/*
 * Edits a report field that holds a JSON list of Defect entries, each a defect unit with its
 * chosen values. Existing defects appear as framed cards, and units not yet used fill a hidden
 * picker that the add button focuses. Picking a unit or tapping a card records it in
 * _currentDefect and opens a MultiselectItemsPage. When that page reports changes, the defect list
 * is updated, serialized back into the field and saved through the reports factory, and then the
 * view is redrawn. _currentDefect ties the page's result to the unit it was opened for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DordeVik.Components.Multiselect;
using DordeVik.Interfaces;
using CaltaLix.Data.Defects;
using CaltaLix.Data.Lang;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using CaltaLix.Models.Types;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;

namespace DordeVik.Components.DynamicDefect
{
    public partial class DefectsTopView : ContentView
    {
	    /// <summary>
	    /// Sets no fields and builds no content.
	    /// </summary>
	    public DefectsTopView()
	    {
	    }

	    public DefectsTopView(FieldModel field, ReportModel report)
	    {
		    _reportsFactory = App.GetService <IReportsFactory>();
		    _field = field;
		    _report = report;

		    // As in the multiselect view, a null value is read as empty input, and an empty list is
		    // used when the JSON yields null.
		    _defects = JsonConvert.DeserializeObject<List<Defect>>(_field.Value ?? "") ?? [];

		    _layoutDefects = new StackLayout();

		    var buttonAdd = new Button{Text = "Добавить дефект"};
		    buttonAdd.Clicked += ButtonAddOnClicked;

		    _picker = new Picker { IsVisible = false};
		    _picker.SelectedIndexChanged += PickerOnSelectedIndexChanged;

		    var stackLayoutPickerMain = new StackLayout
		    {
			    Children =
			    {
				    new Label{Text = Names.GetName(_field.FieldId)!, FontSize = 20, HorizontalTextAlignment = TextAlignment.Center},
				    _picker,
				    _layoutDefects,
				    buttonAdd
			    }
		    };

		    Content = stackLayoutPickerMain;

		    Redraw();
	    }


	    /// <summary>
	    /// Rebuilds the cards from _defects and refills the picker with this field's units that
	    /// have no defect yet, sorted by display name. For example, if the field allows three units
	    /// and one is in _defects, the picker lists the other two.
	    /// </summary>
	    private void Redraw()
	    {
		    _layoutDefects.Children.Clear();
		    var defectUnits = ReportInitializer.GetDefectsByField(_field.FieldId);
		    foreach (var defect in _defects)
		    {
			    var frame = new Frame
			    {
				    BorderColor = Microsoft.Maui.Graphics.Color.FromRgb(169,169,169),
				    Padding = 5
			    };
			    var stackLayout = new StackLayout
			    {
				    Orientation = StackOrientation.Vertical,
				    Children =
				    {
					    new Label{Text = Names.GetName(defect.DefectUnit)},
					    new Label{Text = MultiselectHelper.HeaderText(defect.Values)}
				    }
			    };

			    frame.Content = stackLayout;
			    frame.GestureRecognizers.Add(new TapGestureRecognizer{Command = new Command(async () =>
			    {
				    // Recorded before the page opens, so the data-changed handler knows which
				    // defect the result belongs to.
				    _currentDefect = defect.DefectUnit;
				    await OpenMultiselectPage(defect.DefectUnit);
			    })});

			    _layoutDefects.Children.Add(frame);
			    // Removing each used unit here is what keeps it out of the picker below.
			    defectUnits.Remove(defect.DefectUnit);
		    }

		    _picker.Items.Clear();
		    foreach (var name in defectUnits.Select(z => Names.GetName(z)).OrderBy(z => z))
		    {
			    _picker.Items.Add(name);
		    }
	    }

	    private async void PickerOnSelectedIndexChanged(object sender, EventArgs e)
	    {
		    var defectName = (string)_picker.SelectedItem;

		    if (string.IsNullOrWhiteSpace(defectName))
			    return;

		    _currentDefect = Names.GetDefectUnitIntoUi(defectName);

		    await OpenMultiselectPage(_currentDefect);
	    }

	    private async Task OpenMultiselectPage(DefectUnit defectUnit)
	    {
		    // An existing defect reuses its saved values. Otherwise the unit's value names are
		    // read as a JSON string list from the report field that Names.DefectValues maps it to,
		    // and all are offered unselected.
		    var values = _defects.FirstOrDefault(z => z.DefectUnit == defectUnit)?.Values ??
		                 JsonConvert.DeserializeObject<List<string>>(_report[Names.DefectValues()[defectUnit]])!
			                 .Select(z => new StringWithBool { Name = z, Selected = false});

		    var page = new MultiselectItemsPage(values, Names.GetName(defectUnit)!);
		    page.DataChanged += MultiselectItemsPageOnDataChanged;

		    await Navigation.PushAsync(page);
	    }
	    private async void MultiselectItemsPageOnDataChanged(object sender, string e)
	    {
		    var values = JsonConvert.DeserializeObject<List<StringWithBool>>(e)!;
		    Defect changedDefect;
		    if (_defects.Any(z => z.DefectUnit == _currentDefect))
		    {
			    changedDefect = _defects.First(z => z.DefectUnit == _currentDefect);
			    changedDefect.Values = values;
		    }
		    else
		    {
			    changedDefect = new Defect()
			    {
				    DefectUnit = _currentDefect,
				    Values = values
			    };
			    _defects.Add(changedDefect);
		    }

		    // A defect with no value selected is dropped rather than stored, so its unit returns
		    // to the picker after Redraw.
		    if (values.All(z => !z.Selected))
		    {
			    _defects.Remove(changedDefect);
			    _field.Value = JsonConvert.SerializeObject(_defects);
			    await _reportsFactory.SaveReportFieldAsync(_report, _field);
			    Redraw();
			    return;
		    }

		    _field.Value = JsonConvert.SerializeObject(_defects);
		    await _reportsFactory.SaveReportFieldAsync(_report, _field);
		    Redraw();
	    }

	    private readonly IReportsFactory _reportsFactory;
	    private readonly FieldModel _field;
	    private readonly ReportModel _report;

	    private readonly StackLayout _layoutDefects;
	    private readonly List<Defect> _defects;
	    private readonly Picker _picker;

	    private DefectUnit _currentDefect;

	    #region Click
	    private void ButtonAddOnClicked(object sender, EventArgs e)
	    {
		    _picker.Focus();
	    }
	    #endregion
    }
}
