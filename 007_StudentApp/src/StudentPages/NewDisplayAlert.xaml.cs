/*
 * A modal alert page that sets the text of each label, entry and button from its matching
 * constructor argument and hides any whose argument is null. OK stores "true" and the entry text
 * in the public properties and closes the modal; Cancel stores "false".
 */
namespace StudentApp.StudentPages;

public partial class NewDisplayAlert : ContentPage
{
    public string NewDisplayAlertReturnData { get; set; }
    public string NewDisplayAlertReturnTextBody { get; set; }
    public NewDisplayAlert(string LblTitle1 = null, string LblBody1 = null, string BtnOK1 = null, string BtnCancel1 = null, string txtBody1 = null)
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        // Starts as "false", so closing the page without OK reads the same as Cancel.
        NewDisplayAlertReturnData = "false";
        if (LblTitle1 != null)
        {
            LblTitle.Text = LblTitle1;
        }
        else { LblTitle.IsVisible = false; }
        // A non-null txtBody1 only keeps the entry visible; its value isn't copied into the entry.
        if (txtBody1 != null) { }
        else { txtBody.IsVisible = false; }
        if (LblBody1 != null)
        {
            LblBody.Text = LblBody1;
        }
        else { LblBody.IsVisible = false; }
        if (BtnOK1 != null)
        {
            BtnOK.Text = BtnOK1;
        }
        else { BtnOK.IsVisible = false; }
        if (BtnCancel1 != null)
        {
            BtnCancel.Text = BtnCancel1;
        }
        else { BtnCancel.IsVisible = false; }
    }
    private async void BtnOK_Clicked(object sender, EventArgs e)
    {
        NewDisplayAlertReturnData = "true";
        NewDisplayAlertReturnTextBody = txtBody.Text;
        await Navigation.PopModalAsync();
    }
    private async void BtnCancel_Clicked(object sender, EventArgs e)
    {
        NewDisplayAlertReturnData = "false";
        await Navigation.PopModalAsync();
    }
}
