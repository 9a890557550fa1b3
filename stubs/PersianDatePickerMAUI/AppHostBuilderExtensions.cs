// Stand-in for PersianDatePickerMAUI's builder registration (the package is not served here):
// the picker is drawn by the platform's entry handler.
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using PersianDatePickerMAUI.Controls;

namespace PersianDatePickerMAUI
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UsePersianDatePickerControl(this MauiAppBuilder builder)
        {
            builder.ConfigureMauiHandlers(handlers => handlers.AddHandler<PersianDatePicker, EntryHandler>());
            return builder;
        }
    }
}
