// Stand-in for Plugin.Segmented's SegmentedControl (the package is not served here): shows one
// button a segment (its Children); a tap on one makes it SelectedSegment, and each change of
// SelectedSegment raises OnSegmentSelected. Drawing the segments as one bar was the platform
// renderer's part; the selected segment's button is marked "[...]" for a text-mode host.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Plugin.Segmented.Event;
using Xamarin.Forms;

namespace Plugin.Segmented.Control
{
    [ContentProperty(nameof(Children))]
    public class SegmentedControl : ContentView
    {
        public static readonly BindableProperty ChildrenProperty =
            BindableProperty.Create(nameof(Children), typeof(IList<SegmentedControlOption>), typeof(SegmentedControl), null,
                defaultValueCreator: bindable => new ObservableCollection<SegmentedControlOption>(),
                propertyChanged: OnChildrenChanged);

        public static readonly BindableProperty SelectedSegmentProperty =
            BindableProperty.Create(nameof(SelectedSegment), typeof(int), typeof(SegmentedControl), 0, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var control = (SegmentedControl)bindable;
                    control.ShowSegments();
                    control.OnSegmentSelected?.Invoke(control, new SegmentSelectEventArgs { NewValue = (int)newValue });
                });

        /// <summary>
        /// TintColor, SelectedTextColor and TextColor are stored, but nothing in this stub reads
        /// them, as the segments are plain buttons; in Plugin.Segmented the platform renderer
        /// colours the bar, the selected segment and the text with them.
        /// </summary>
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(SegmentedControl), Color.Default);

        public static readonly BindableProperty SelectedTextColorProperty =
            BindableProperty.Create(nameof(SelectedTextColor), typeof(Color), typeof(SegmentedControl), Color.Default);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SegmentedControl), Color.Default);

        private readonly StackLayout segments = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };

        public SegmentedControl()
        {
            Content = segments;
            OnChildrenChanged(this, null, Children);
        }

        public event EventHandler<SegmentSelectEventArgs> OnSegmentSelected;

        public new IList<SegmentedControlOption> Children
        {
            get => (IList<SegmentedControlOption>)GetValue(ChildrenProperty);
            set => SetValue(ChildrenProperty, value);
        }

        /// <summary>
        /// The index of the selected segment in Children; -1 selects none.
        /// </summary>
        public int SelectedSegment
        {
            get => (int)GetValue(SelectedSegmentProperty);
            set => SetValue(SelectedSegmentProperty, value);
        }

        /// <summary>
        /// The colour of the bar and of the selected segment's background.
        /// </summary>
        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        public Color SelectedTextColor
        {
            get => (Color)GetValue(SelectedTextColorProperty);
            set => SetValue(SelectedTextColorProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var option in Children)
            {
                SetInheritedBindingContext(option, BindingContext);
            }
        }

        private static void OnChildrenChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (SegmentedControl)bindable;
            if (oldValue is INotifyCollectionChanged oldOptions)
            {
                oldOptions.CollectionChanged -= control.OnOptionsChanged;
            }
            if (newValue is INotifyCollectionChanged newOptions)
            {
                newOptions.CollectionChanged += control.OnOptionsChanged;
            }
            control.ShowSegments();
        }

        private void OnOptionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowSegments();
        }

        private void OnOptionTextChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == SegmentedControlOption.TextProperty.PropertyName)
            {
                ShowSegments();
            }
        }

        private void ShowSegments()
        {
            segments.Children.Clear();
            var options = Children;
            if (options == null)
            {
                return;
            }
            for (int i = 0; i < options.Count; i++)
            {
                var option = options[i];
                SetInheritedBindingContext(option, BindingContext);
                option.PropertyChanged -= OnOptionTextChanged;
                option.PropertyChanged += OnOptionTextChanged;
                int index = i;
                var button = new Button
                {
                    Text = index == SelectedSegment ? $"[{option.Text}]" : option.Text,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                button.Clicked += (sender, e) =>
                {
                    if (IsEnabled)
                    {
                        SelectedSegment = index;
                    }
                };
                segments.Children.Add(button);
            }
        }
    }
}
