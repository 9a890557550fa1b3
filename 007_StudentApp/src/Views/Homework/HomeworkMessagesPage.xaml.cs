/*
 * Shows a homework item's message thread in a Syncfusion chat control and loads the view model's
 * messages each time the page appears. Outgoing messages are routed by content: text containing
 * hyperlinks is sent through the view model's link path and the editor is cleared by hand, while
 * other text goes to its send command.
 */
using System;
using System.Threading.Tasks;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using StudentApp.ViewModels;
using Syncfusion.XForms.Chat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Homework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeworkMessagesPage : ContentPage
    {
        public HomeworkMessagesViewModel HomeworkMessagesViewModel { get; set; }

        public HomeworkMessagesPage(HomeworkListD homework)
        {
            InitializeComponent();
            HomeworkMessagesViewModel = new HomeworkMessagesViewModel(homework);
            BindingContext = HomeworkMessagesViewModel;
            sfChat.MessageTemplate = new MyCustomMessageTemplateSelector(sfChat);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, including a return from a pushed page, so the
            // messages load again each time.
            await HomeworkMessagesViewModel.DisplayMessages();
        }
        
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async void SfChat_OnSendMessage(object sender, SendMessageEventArgs e)
        {
            if (Global.GetHyperlinks(e.Message.Text).Count > 0)
            {
                // Marking the event handled keeps the chat control from applying its default send
                // to this message, so only the link path delivers it.
                e.Handled = true;
                await Task.Delay(100);
                await HomeworkMessagesViewModel.SendLinkMessage(e.Message.Text);
                sfChat.Editor.Text = string.Empty;
            }
            else
            {
                // Passes the whole event args, not just the text, to the command.
                HomeworkMessagesViewModel.SendMessageCommand.Execute(e);
            }
        }
    }
}
