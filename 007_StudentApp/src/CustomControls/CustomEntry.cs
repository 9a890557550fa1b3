/*
 * Extends Entry with a two-way bindable HasFocus flag. Each change to the flag makes the callback
 * call Focus on the control, and any exception from that is passed to LoggerHelper instead of
 * being thrown.
 */
using StudentApp.Helpers;
using Xamarin.Forms;

namespace StudentApp.CustomControls
{
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty HasFocusProperty =
           BindableProperty.Create(nameof(HasFocus),
               typeof(bool),
               typeof(CustomEntry),
               default(bool),
               BindingMode.TwoWay,
               propertyChanged: HasFocusPropertyChanged);

        public bool HasFocus
        {
            get { return (bool)GetValue(HasFocusProperty); }
            set { SetValue(HasFocusProperty, value); }
        }


        /// <summary>
        /// Runs only when the stored value changes. Both false to true and true to false call
        /// Focus, and no path calls Unfocus.
        /// </summary>
        private static void HasFocusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                // A bindable that is not a CustomEntry makes this cast throw, and the catch below
                // logs that.
                CustomEntry control = (CustomEntry)bindable;
                if (control != null)
                    control.Focus();
            }
            catch (System.Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }
        public CustomEntry()
        {

        }
    }
}
