/*
 * Lets a DatePicker show no date. A two-way NullableDate property mirrors Date, and while it is
 * null the picker's format is replaced by placeholder text.
 */
namespace DordeVik.Components;

public class MyDatePicker : DatePicker
{
    public static readonly BindableProperty NullableDateProperty =
        BindableProperty.Create(
            nameof(NullableDate), typeof(DateTime?), typeof(MyDatePicker),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, _, _) => ((MyDatePicker)bindable).UpdateDate()
        );

    public DateTime? NullableDate
    {
        get => (DateTime?)GetValue(NullableDateProperty);
        set
        {
            SetValue(NullableDateProperty, value);
            UpdateDate();
        }
    }

    private void UpdateDate()
    {
        if (NullableDate != null)
        {
            Format = Date?.ToString("d");
            Date = NullableDate.Value;
            return;
        }

        Format = "Выбери дату";
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        UpdateDate();
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == "Date")
        {
            // Any change of Date, including a user's pick, is copied into NullableDate, so once a
            // date is chosen the placeholder no longer shows.
            NullableDate = Date;
        }
    }
}
