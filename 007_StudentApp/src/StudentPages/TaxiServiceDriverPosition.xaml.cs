/*
 * Fetches the current student's taxi driver record from a REST controller and shows the driver's
 * name, mobile and registration date. The page also lets the user open the driver's position in
 * the device map app and call the driver. The server reply is JSON-encoded twice: it is first
 * decoded to a string, and that string is then parsed into the private record type. Loading and
 * the map button each make their own request. An error is detected by searching the raw reply for
 * a marker text, and the decoded text is then shown as the alert body.
 */
using Newtonsoft.Json;

namespace StudentApp.StudentPages;

public partial class TaxiServiceDriverPosition : ContentPage
{
	public TaxiServiceDriverPosition()
	{
		InitializeComponent();

        NavigationPage.SetHasNavigationBar(this, false);
        this.BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);

        // The async void call is not awaited, so the constructor returns before the labels are
        // filled.
        ServiceDriverPosition();
    }

    public async void ServiceDriverPosition()
    {
        RestController.TaxiServiceDriverPositionController controller = new RestController.TaxiServiceDriverPositionController();
        string value = await controller.GetAll(Convert.ToInt64(App.StudentId));

        if (value == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        // For example, the raw reply "\"{\\\"Lat\\\":1.5}\"" decodes to the text {"Lat":1.5}. An
        // error reply decodes to plain message text instead.
        string TaxiServiceDriverPositionJson = JsonConvert.DeserializeObject<string>(value);

        // The marker is checked on the raw reply, but the alert shows the once-decoded text.
        if (value.Contains("خطا"))
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;

            await Navigation.PushModalAsync(new NewDisplayAlert("توجه !", TaxiServiceDriverPositionJson, "OK"));
            return;
        }

        // An empty decoded string gives a null item, so the labels keep their current text.
        taxiServiceDriverPosition TaxiServiceDriverPositionItem = string.IsNullOrEmpty(TaxiServiceDriverPositionJson) ? null : JsonConvert.DeserializeObject<taxiServiceDriverPosition>(TaxiServiceDriverPositionJson);

        // The fields are filled only when parsing produced an item; the spinner stops either way.
        if (TaxiServiceDriverPositionItem != null)
        {
            DriverName.Text = TaxiServiceDriverPositionItem.DriverName;
            DriverMobile.Text = TaxiServiceDriverPositionItem.DriverMobile;
            RegistrationDate.Text = TaxiServiceDriverPositionItem.RegistrationDate;
        }
        activityIndicator.IsRunning = false;
        activityIndicator.IsVisible = false;
    }

    /// <summary>
    /// The driver record is fetched again instead of reusing the values from the first load.
    /// </summary>
    private async void GetPosition_Clicked(object sender, EventArgs e)
    {
        RestController.TaxiServiceDriverPositionController controller = new RestController.TaxiServiceDriverPositionController();
        string value = await controller.GetAll(Convert.ToInt64(App.StudentId));
        string TaxiServiceDriverPositionJson = value == null ? null : JsonConvert.DeserializeObject<string>(value);

        if (TaxiServiceDriverPositionJson == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        if (value.Contains("خطا"))
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;

            await Navigation.PushModalAsync(new NewDisplayAlert("توجه !", TaxiServiceDriverPositionJson, "OK"));
            return;
        }

        // Only the coordinates are used from this response; the name and phone come from the
        // labels filled at page load.
        taxiServiceDriverPosition Entity = JsonConvert.DeserializeObject<taxiServiceDriverPosition>(TaxiServiceDriverPositionJson);
        taxiServiceDriverPosition TaxiServiceDriverPositionItem = new taxiServiceDriverPosition();
        TaxiServiceDriverPositionItem.Lat = Entity.Lat;
        TaxiServiceDriverPositionItem.Lng = Entity.Lng;

        try
        {
            // A disabled locator or a denied permission throws here and reaches the outer catch,
            // which shows the alert. The returned location is only checked for null.
            Location GetMyLocation = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best));

            if (GetMyLocation != null)
            {
                var location = new Location(TaxiServiceDriverPositionItem.Lat, TaxiServiceDriverPositionItem.Lng = Entity.Lng);
                var options = new MapLaunchOptions { Name = "سرویس" };

                try
                {
                    // If the map app cannot be opened, the handler returns without telling the
                    // user.
                    await Microsoft.Maui.ApplicationModel.Map.Default.OpenAsync(location, options);
                }
                catch (Exception)
                {
                    return;
                }
            }
        }
        catch
        {
            await Navigation.PushModalAsync(new NewDisplayAlert("موقعیت سرویس روی نقشه !", " مکان یاب گوشی فعال نمی باشد یا اشکالی پیش آمده است.", "OK"));
        }
    }

    /// <summary>
    /// The number comes from the label, so this works only after the page load has filled
    /// DriverMobile. Devices without a dialer fall back to a tel: URI.
    /// </summary>
    private async void Call_Clicked(object sender, EventArgs e)
    {
        if (PhoneDialer.Default.IsSupported)
        {
            PhoneDialer.Default.Open(DriverMobile.Text);
        }
        else
        {
            await Launcher.Default.OpenAsync(new Uri("tel:" + DriverMobile.Text));
        }
    }

    /// <summary>
    /// Newtonsoft matches the JSON keys to these property names. Lat and Lng are floats, so
    /// coordinates keep only single-precision accuracy.
    /// </summary>
    private class taxiServiceDriverPosition
    {
        public string DriverName { get; set; }
        public string DriverMobile { get; set; }
        public float Lat { get; set; }
        public float Lng { get; set; }
        public string RegistrationDate { get; set; }
    }
}
