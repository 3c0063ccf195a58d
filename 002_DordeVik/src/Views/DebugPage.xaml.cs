/*
 * Loads the debug page from its markup, then attaches a right-swipe gesture recognizer to the
 * page's layout element.
 */
using CaltaLix;
using CaltaLix.Models;

namespace DordeVik.Views;

public partial class DebugPage : ContentPage
{
    public DebugPage()
    {
        InitializeComponent();

        // Runs after InitializeComponent, which creates the markup's named elements such as
        // Layout.
        this.Layout.GestureRecognizers.Add(
            new SwipeGestureRecognizer
            {
                Direction = SwipeDirection.Right,
                Command = new Command(() =>
                {
                })
            });
    }
}
