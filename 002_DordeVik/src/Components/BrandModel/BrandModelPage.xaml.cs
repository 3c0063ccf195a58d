/*
 * Lets the user pick a brand and model for a report and stores the choice. The constructor hosts a
 * BrandModelView seeded with the report's current values. A selection in that view writes both
 * values into the report, saves them, raises Selected and pops the page.
 */
using System;
using System.Linq;
using DordeVik.Interfaces;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace DordeVik.Components.BrandModel;

public partial class BrandModelPage : ContentPage
{
	public BrandModelPage(ReportModel report)
	{
		_reportsFactory = App.GetService <IReportsFactory>();
		_report = report;
		
		InitializeComponent();

		var view = new BrandModelView(report[FieldId.Brand]!, report[FieldId.Model]!);
		view.Selected += BrandModelViewOnSelected;

		Layout.Children.Add(view);
	}

	private readonly IReportsFactory _reportsFactory;
	private readonly ReportModel _report;
	
	public event EventHandler<(string Brand, string Model)> Selected = (_, _) => {};

	private async void BrandModelViewOnSelected(object sender, (string Brand, string Model) e)
	{
		var (brand, model) = e;

		_report[FieldId.Brand] = brand;
		_report[FieldId.Model] = model;

		// First throws InvalidOperationException if the report has no such field, and the Model
		// save starts only after the Brand save finishes.
		await _reportsFactory.SaveReportFieldAsync(_report, _report.Fields.First(z => z.FieldId == FieldId.Brand));
		await _reportsFactory.SaveReportFieldAsync(_report, _report.Fields.First(z => z.FieldId == FieldId.Model));

		Selected.Invoke(this, e);

		await Navigation.PopAsync(true);
	}
}
