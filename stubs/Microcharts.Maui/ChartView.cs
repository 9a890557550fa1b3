// Stand-in for Microcharts.Maui's ChartView (the package is not served here): with no canvas to
// draw on, the view shows its chart's entries as lines of text, one label per entry.
using Microsoft.Maui.Controls;

namespace Microcharts.Maui
{
    public class ChartView : ContentView
    {
        public static readonly BindableProperty ChartProperty =
            BindableProperty.Create(nameof(Chart), typeof(Chart), typeof(ChartView), null,
                propertyChanged: (b, o, n) => ((ChartView)b).Show((Chart?)n));

        public Chart? Chart
        {
            get => (Chart?)GetValue(ChartProperty);
            set => SetValue(ChartProperty, value);
        }

        void Show(Chart? chart)
        {
            var lines = new VerticalStackLayout();
            foreach (var entry in chart?.Entries ?? Enumerable.Empty<ChartEntry>())
            {
                lines.Children.Add(new Label { Text = entry.ToString() });
            }
            Content = lines;
        }
    }
}
