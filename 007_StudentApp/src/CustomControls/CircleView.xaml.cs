/*
 * Defines a BoxView subclass, built from compiled XAML, that exposes a one-way bindable double
 * CornerRadius with a default of zero.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace StudentApp.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CircleView : BoxView
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(CircleView), default(double), BindingMode.OneWay);

        public double CornerRadius
        {
            // The value lives in the bindable property store, so bindings and styles set it
            // through CornerRadiusProperty.
            get { return (double)base.GetValue(CornerRadiusProperty); }
            set { base.SetValue(CornerRadiusProperty, value); }
        }

        public CircleView()
        {
            // Loads the XAML-defined content, so it has to run before the view is used.
            InitializeComponent();
        }
    }
}
