/*
 * A named list item whose Selected flag raises a change notification for bindings and then a
 * separate SelectChanged event.
 */
using System.ComponentModel;

namespace CaltaLix.Models.Types
{
    /// <summary>
    /// Пункт списка с отметкой выбора
    /// </summary>
    public class StringWithBool : INotifyPropertyChanged
    {
        bool _selected;

        public string Name { get; set; } = string.Empty;

        public bool Selected
        {
            get => _selected;
            set
            {
                // Assigning the current value does nothing, so neither event fires without a real
                // change.
                if (_selected == value)
                {
                    return;
                }

                _selected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Selected)));
                SelectChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        public event EventHandler? SelectChanged;
    }
}
