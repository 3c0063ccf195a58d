/*
 * Page that lists selectable string items and reports their state back as JSON. The constructor
 * wires each item's SelectChanged handler as items are added to the bound collection, then copies
 * the incoming items into it. When the page disappears, it raises DataChanged with Data serialized
 * as JSON.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using CaltaLix.Models.Types;
using Newtonsoft.Json;

namespace DordeVik.Components.Multiselect;

using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MultiselectItemsPage : ContentPage
{
    /// <summary>
    /// Starts with an empty delegate so it can be raised without a null check even when nothing has
    /// subscribed.
    /// </summary>
    public event EventHandler<string> DataChanged = delegate { };
    
    public string Result => JsonConvert.SerializeObject(Data);
    
    public ObservableCollection<StringWithBool> Data { get; set; } = [];
    
    public MultiselectItemsPage(IEnumerable<StringWithBool> data, string name)
    {
        this.InitializeComponent();
        Title = name;
        this.BindingContext = this;
        
        // This handler is registered before the copy loop below, so every item added there gets
        // ItemOnSelectChanged attached to its SelectChanged.
        Data.CollectionChanged += delegate(object? sender, NotifyCollectionChangedEventArgs args)
        {
            foreach (var newItem in args.NewItems)
            {
                if (newItem is StringWithBool val)
                    val.SelectChanged += ItemOnSelectChanged;
            }

        };
        
        foreach (var val in data)
            Data.Add(val);

        // Because this runs on Disappearing, subscribers receive the current selection each time
        // the page leaves view.
        this.Disappearing += delegate(object sender, EventArgs args)
        {
            DataChanged(this, Result);
        };
    }

    private void ItemOnSelectChanged(object sender, EventArgs e)
    {
    }

    private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
    {
    }
}
