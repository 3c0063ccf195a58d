/*
 * Shows the photos saved for one photo field of a report as thumbnails, laid out two per row. The
 * constructor accepts only fields whose input type is PhotoInline, then builds the view model,
 * subscribes to its add-photo event and draws once. DrawImages turns each file name stored in the
 * field's JSON into a thumbnail path under the report's photos folder and the field's subfolder.
 * Tapping a thumbnail opens the full photo with the system launcher, and the title shows the photo
 * count.
 */
using DordeVik.ViewModels;
using CaltaLix.Interfaces;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;

namespace DordeVik.Views;

public partial class PhotosPage : ContentPage
{
	private readonly FieldModel _field;
	private readonly ReportModel _report;
	private readonly PhotosViewModel _vm;

	public PhotosPage(FieldModel field, ReportModel report)
	{
		// The check runs before any state is set, so a wrong field type fails before the page is
		// built.
		if (field.InputType() != CaltaLix.Models.Field.FieldInputType.PhotoInline)
		{
			throw new ArgumentException("Field must be photo");
		}

		_field = field;
		_report = report;
		InitializeComponent();

		_vm = new PhotosViewModel();
		_vm.AddPhotoTapped += _vm_AddPhotoTapped;
		BindingContext = _vm;

        DrawImages();


    }

    private async void _vm_AddPhotoTapped(object? sender, EventArgs e)
    {
    }

    private void DrawImages()
    {
		// Old rows are cleared first, so drawing again does not add duplicates.
		StackLayoutPhoto.Children.Clear();

		StackLayout? stack = null;
		var fileWorker = App.GetService<IFileWorker>();

        var stage = true;

		// For example, "a.jpg" becomes "a_ico.jpg" and is joined as folder/FieldId/a_ico.jpg;
		// Replace changes every ".jpg" in the name, not just the ending.
		var thumbnailPaths = _field.GetFromJson()
			.Select(z => z.Replace(".jpg", "_ico.jpg"))
			.Select(z => Path.Combine(fileWorker.GetReportPhotosFolder(_report.UniqueId), $"{_field.FieldId}/", z)).ToArray();

		foreach (var path in thumbnailPaths)
		{
			Image img = new Image
			{
				Source = path
			};
			img.Margin = new Thickness(0);
			// Half the screen width in device-independent units, times 0.8: a 1080 px screen at
			// density 2.5 gives 1080/2.5/2 = 216, then 172.8.
			img.WidthRequest = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density / 2 * 0.8;
			img.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command<string>(async s => { 
					try
					{
						await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Microsoft.Maui.ApplicationModel.OpenFileRequest
						{
							File = new Microsoft.Maui.Storage.ReadOnlyFile(s)
						});
					}
					catch (Exception ex)
					{
						await DisplayAlert("Ошибка", "Не удалось открыть фото: " + ex.Message, "OK");
					}
					return; }),
				// A tap opens the original photo, not its thumbnail.
				CommandParameter = path.Replace("_ico.jpg", ".jpg")
			});

			// When stage is true, a new row starts with the image on the left; the next image goes
			// on the right of that row. An odd count leaves one image in the last row.
			if (stage)
			{
				stack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.CenterAndExpand
				};

                StackLayoutPhoto.Children.Add(stack);
				stage = false;
               
                img.HorizontalOptions = LayoutOptions.StartAndExpand;
				stack.Children.Add(img);
			}
			else
			{
				stage = true;
				img.HorizontalOptions = LayoutOptions.EndAndExpand;
				// The first image always starts a row, so stack is set by the time this branch
				// runs.
				stack!.Children.Add(img);
			}

		}

		_vm.Title = $"Фото ({thumbnailPaths.Count()} шт.)";
    }
}
