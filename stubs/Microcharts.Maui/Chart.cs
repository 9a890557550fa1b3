// Stand-in for Microcharts' ChartEntry, Chart and BarChart (the package is not served here):
// the entries and settings the app sets, and a bar chart drawn with SkiaSharp.
using SkiaSharp;

namespace Microcharts
{
    public enum ValueLabelOption
    {
        None,
        TopOfElement,
        TopOfChart,
        OverElement,
        ShowValue
    }

    public class ChartEntry
    {
        public ChartEntry(float? value)
        {
            Value = value;
        }

        public float? Value { get; }

        public string? Label { get; set; }

        public string? ValueLabel { get; set; }

        public SKColor Color { get; set; } = SKColors.Black;

        // One line of text for a host that shows charts as text, e.g. "Grade: 17.50".
        public override string ToString() => Label + ": " + (ValueLabel ?? Value?.ToString());
    }

    public abstract class Chart
    {
        public IEnumerable<ChartEntry> Entries { get; set; } = new List<ChartEntry>();

        public float? MaxValue { get; set; }

        public float LabelTextSize { get; set; } = 16;

        public SKColor LabelColor { get; set; } = SKColors.Gray;

        public SKTypeface? Typeface { get; set; }

        public abstract void Draw(SKCanvas canvas, int width, int height);
    }

    public class BarChart : Chart
    {
        public float ValueLabelTextSize { get; set; } = 16;

        public float SerieLabelTextSize { get; set; } = 16;

        public bool ShowYAxisLines { get; set; }

        public ValueLabelOption ValueLabelOption { get; set; } = ValueLabelOption.TopOfElement;

        // Draws one bar per entry, scaled to MaxValue (or the largest value), with its label below
        // and its value label above.
        public override void Draw(SKCanvas canvas, int width, int height)
        {
            var entries = Entries.ToList();
            if (entries.Count == 0)
            {
                return;
            }
            float max = MaxValue ?? entries.Max(n => n.Value ?? 0);
            if (max <= 0)
            {
                max = 1;
            }
            float top = ValueLabelTextSize * 1.5f;
            float bottom = height - LabelTextSize * 1.5f;
            float slot = (float)width / entries.Count;
            using var font = new SKFont(Typeface ?? SKTypeface.Default, LabelTextSize);
            using var valueFont = new SKFont(Typeface ?? SKTypeface.Default, ValueLabelTextSize);
            using var textPaint = new SKPaint { Color = LabelColor, IsAntialias = true };
            if (ShowYAxisLines)
            {
                using var axisPaint = new SKPaint { Color = LabelColor, StrokeWidth = 1 };
                canvas.DrawLine(0, top, 0, bottom, axisPaint);
            }
            for (int i = 0; i < entries.Count; i++)
            {
                var entry = entries[i];
                float barHeight = (bottom - top) * Math.Min(entry.Value ?? 0, max) / max;
                float left = i * slot + slot * 0.15f;
                using var barPaint = new SKPaint { Color = entry.Color, IsAntialias = true };
                canvas.DrawRect(new SKRect(left, bottom - barHeight, left + slot * 0.7f, bottom), barPaint);
                float middle = i * slot + slot / 2;
                canvas.DrawText(entry.Label ?? "", middle, height - LabelTextSize * 0.25f, SKTextAlign.Center, font, textPaint);
                // Every option other than None puts the value label just above its bar in this
                // stub, whereas Microcharts places it by the option, for example at the top of the
                // chart for TopOfChart.
                if (ValueLabelOption != ValueLabelOption.None)
                {
                    canvas.DrawText(entry.ValueLabel ?? entry.Value?.ToString() ?? "", middle, bottom - barHeight - 4, SKTextAlign.Center, valueFont, textPaint);
                }
            }
        }
    }
}
