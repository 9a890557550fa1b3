/*
 * A modal page for editing a homework comment. It starts the editor with the given text, limits
 * typing to 1500 characters, and mirrors each change into NewComment. Saving copies NewComment
 * into OldComment and closes the page, while Back closes it without copying, so OldComment changes
 * only on save.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Homework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeworkCommentPage : ContentPage
    {
        public string OldComment { get; set; } = "";
        public string NewComment { get; set; } = "";

        public HomeworkCommentPage(string comment = "")
        {
            InitializeComponent();

            // Whitespace-only input such as "   " becomes "", so the editor starts blank.
            if (comment.Trim() == "")
            {
                comment = "";
            }

            OldComment = comment;
            txtComment.Text = OldComment;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        void Button_Back(System.Object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        void txtComment_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            try
            {
                if (e.NewTextValue.Length > 1500)
                {
                    // Writing Text here raises TextChanged again with the shortened value, which
                    // is then under the limit.
                    txtComment.Text = txtComment.Text.Substring(0, 1500);
                }
                NewComment = txtComment.Text;
            }
            catch (Exception)
            {
                return;
            }
        }

        void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            // NewComment already holds the capped text from the last change.
            OldComment = NewComment;
            Navigation.PopModalAsync();
        }

        void txtComment_Focused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // The extra box is shown only on iOS, and only while the editor has focus.
            if (Device.RuntimePlatform == Device.iOS)
            {
                boxiOS.IsVisible = true;
            }
        }

        void txtComment_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                boxiOS.IsVisible = false;
            }
        }
    }
}
