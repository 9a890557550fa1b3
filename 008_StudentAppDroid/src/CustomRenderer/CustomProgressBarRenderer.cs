/*
 * Gives the native Android progress bar a rounded background: after the base renderer handles the
 * element change, a new gradient drawable with a transparent stroke and corner radius 10 replaces
 * the control's background.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Widget;
using SearchBar = Xamarin.Forms.SearchBar;
using ProgressBar = Xamarin.Forms.ProgressBar;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.App;
using StudentApp.Droid.Manager;
using Android.Graphics;
using StudentApp.Droid.CustomRenderer;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace StudentApp.Droid.CustomRenderer
{
    [Obsolete]
    public class CustomProgressBarRenderer : ProgressBarRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<ProgressBar> e)
        {
            // Runs first so the native Control exists before its background is replaced below.
            base.OnElementChanged(e);
            var model = new Android.Graphics.Drawables.GradientDrawable();
            // The stroke is 2 pixels wide but transparent, so no border colour shows around the
            // rounded shape.
            model.SetStroke(2, Android.Graphics.Color.Transparent);
            model.SetCornerRadius((float)10);
            Control.SetBackgroundDrawable(model);
        }
    }
}
