/*
 * Shows a field's multiselect values as a summary and lets the user edit them on a
 * MultiselectItemsPage. The values come from the field's JSON or, when that yields none, from the
 * names listed for the field's input type, all unselected. Each change from the page is stored in
 * Result, passed on through DataChanged, shown in the label and saved into the field.
 */
using System;
using System.Collections.Generic;
using DordeVik.Interfaces;
using CaltaLix.Data.Lang;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using CaltaLix.Models.Types;
using Microsoft.Maui.Controls.Xaml;
using Newtonsoft.Json;

namespace DordeVik.Components.Multiselect;

public partial class MultiselectTopView
{
	public MultiselectTopView(FieldModel field, ReportModel report)
	{
		_reportsFactory = App.GetService<IReportsFactory>();
		_field = field;
		_report = report;

		InitializeComponent();

		_vals = JsonConvert.DeserializeObject <List<StringWithBool>>(field.Value ?? "") ?? [];

		if (_vals.Count == 0)
		{
			var values = Names.MultiValues()[_field.InputType()];
			foreach (var v in values)
			{
				_vals.Add(new StringWithBool { Name = v.Item1, Selected = false });
			}
		}

		LabelSelect.Text = MultiselectHelper.HeaderText(_vals);
		Label.Text = Names.GetName(field.FieldId);
	}

	private readonly IReportsFactory _reportsFactory;
	private readonly FieldModel _field;
	private readonly ReportModel _report;

	public event EventHandler<string> DataChanged = (_, _) => {};

	public string? Result { get; private set; }

	private readonly List<StringWithBool> _vals;

	private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
	{
		var page = new MultiselectItemsPage(_vals, Names.GetName(_field.FieldId));

		await Navigation.PushAsync(page);

		page.DataChanged += async (o, s) =>
		{
			Result = page.Result;
			DataChanged.Invoke(this, page.Result);
			LabelSelect.Text = MultiselectHelper.HeaderText(_vals);

			// The page's Result string becomes the field's stored value before saving.
			_field.Value = Result;
			await _reportsFactory.SaveReportFieldAsync(_report, _field);
		};
	}
}
