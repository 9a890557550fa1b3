// Stand-in for Microcharts' charts (the package is not served here): the data of a chart, its
// entries with their values and colours, which the host shows as text; drawing them was
// Microcharts' part and is not done here.
using System.Collections.Generic;
using SkiaSharp;

namespace Microcharts
{
    public class Entry
    {
        public Entry(float value)
        {
            Value = value;
        }

        public float Value { get; }

        public SKColor Color { get; set; }
    }

    public abstract class Chart
    {
        public IEnumerable<Entry> Entries { get; set; }

        public SKColor BackgroundColor { get; set; }
    }

    public class DonutChart : Chart
    {
        /// <summary>
        /// The hole's radius as a share of the donut's, from 0 to 1.
        /// </summary>
        public float HoleRadius { get; set; }
    }
}
