/*
 * Shows a modal alert page and records which button closed it, for the caller to read after the
 * pop. The constructor shows only the title, body, buttons and text box whose arguments are
 * non-null. The OK and Cancel handlers store the result as the string "true" or "false" and then
 * pop the modal.
 */
using System;
using Microsoft.Maui.Controls;

namespace StudentApp.TeacherPages;

public partial class NewDisplayAlert : ContentPage
{
    public string NewDisplayAlertReturnData{ get; set; }
    public string NewDisplayAlertReturnTextBody { get; set; }

    public NewDisplayAlert(string LblTitle1 = null, string LblBody1 = null, string BtnOK1 = null, string BtnCancel1 = null, string txtBody1 = null)
	{
		InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        // Defaults to "false", so any pop that does not go through BtnOK reads as not confirmed.
        NewDisplayAlertReturnData = "false";

        if (LblTitle1 != null) LblTitle.Text = LblTitle1; else LblTitle.IsVisible = false;
        if (txtBody1 == null) txtBody.IsVisible = false;
        if (LblBody1 != null) LblBody.Text = LblBody1; else LblBody.IsVisible = false;
        if (BtnOK1 != null) BtnOK.Text = BtnOK1; else BtnOK.IsVisible = false;
        if (BtnCancel1 != null) BtnCancel.Text = BtnCancel1; else BtnCancel.IsVisible = false;
    }
    private async void BtnOK_Clicked(object sender, EventArgs e)
    {
        NewDisplayAlertReturnData = "true";
        // The text box content is captured only on OK; on cancel this property keeps its previous
        // value.
        NewDisplayAlertReturnTextBody = txtBody.Text;
        await Navigation.PopModalAsync();
    }

    private async void BtnCancel_Clicked(object sender, EventArgs e)
    {
        NewDisplayAlertReturnData = "false";
        await Navigation.PopModalAsync();
    }
}
