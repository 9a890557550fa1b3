using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace StudentApp.Droid.CustomRenderer
{
    /// <summary>
    /// Custom search bar renderer.
    /// </summary>
    public class CustomSearchBar : SearchBarRenderer
    {
        public CustomSearchBar()
        {
        }

        /// <summary>
        /// Runs on every element property change after the base handler, so each change builds a
        /// new background drawable and replaces the previous one.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null)
            {
                var bar_color = Xamarin.Forms.Color.LightGray;
                var txtView = (Android.Views.View)Control;
                var model = new Android.Graphics.Drawables.GradientDrawable();
                // The colour string is ARGB, so the first byte sets a low alpha over the grey.
                model.SetColor((int) Android.Graphics.Color.ParseColor(
                    "#1F8E8E93"
                ));
                model.SetStroke(2, Android.Graphics.Color.Transparent);
                model.SetCornerRadius((float)12);
                Control.SetBackgroundDrawable(model);

                // Looks up the platform's search plate by resource name; a zero id or missing view
                // would make the next calls fail.
                int id = txtView.Context.Resources.GetIdentifier("android:id/search_plate", null, null);
                var view = txtView.FindViewById(id);
                view.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }
    }
}
