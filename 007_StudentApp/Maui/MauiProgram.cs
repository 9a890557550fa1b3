/*
 * Builds the MAUI app with App as its root, registers the Persian date picker control and gives
 * two font files aliases by which they are referenced.
 */
using PersianDatePickerMAUI;

namespace StudentApp;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UsePersianDatePickerControl()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("IRANSans.ttf", "IranSansRegular");
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
            });

        return builder.Build();
    }
}
