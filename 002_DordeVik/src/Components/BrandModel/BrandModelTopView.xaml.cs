/*
 * Shows the report's current brand and model, and when tapped opens BrandModelPage, updating its
 * label from that page's Selected event.
 */
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;

namespace DordeVik.Components.BrandModel;

public partial class BrandModelTopView
{
	public System.Windows.Input.ICommand StackLayoutTapped { get; }
	
	public BrandModelTopView(ReportModel report)
	{
		InitializeComponent();

		StackLayoutTapped = new Command(async () =>
		{
			var page = new BrandModelPage(report);
			page.Selected += BrandModelPageOnSelected;
			await Navigation.PushAsync(page);
		});

		BindingContext = this;

		// The label is set when either value is non-blank, so a brand with no model shows with a
		// trailing space.
		if (!string.IsNullOrWhiteSpace(report[FieldId.Brand]) || !string.IsNullOrWhiteSpace(report[FieldId.Model]))
		{
			LabelSelected.Text = report[FieldId.Brand] + " " + report[FieldId.Model];
		}
	}

	private void BrandModelPageOnSelected(object sender, (string Brand, string Model) e)
	{
		var (brand, model) = e;

		LabelSelected.Text = brand + " " + model;
	}
}
