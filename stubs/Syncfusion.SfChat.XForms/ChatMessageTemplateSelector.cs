// Stand-in for Syncfusion SfChat's ChatMessageTemplateSelector (the package is not served here):
// the chat's own cells for incoming and outgoing text messages (author, text, time), as the
// chat's Show... and ...TimestampFormat settings ask; subclasses choose other templates.
using Xamarin.Forms;

namespace Syncfusion.XForms.Chat
{
    public class ChatMessageTemplateSelector : DataTemplateSelector
    {
        private readonly SfChat chat;
        private readonly DataTemplate incomingTemplate;
        private readonly DataTemplate outgoingTemplate;

        public ChatMessageTemplateSelector(SfChat chat)
        {
            this.chat = chat;
            incomingTemplate = new DataTemplate(() => CreateCell(false));
            outgoingTemplate = new DataTemplate(() => CreateCell(true));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Anything but a TextMessage by CurrentUser gets the incoming text cell here, while
            // Syncfusion's selector has templates of its own for its other message kinds, such as
            // images and cards.
            return item is TextMessage message && message.Author == chat.CurrentUser ? outgoingTemplate : incomingTemplate;
        }

        private ViewCell CreateCell(bool outgoing)
        {
            var author = new Label
            {
                IsVisible = outgoing ? chat.ShowOutgoingMessageAuthorName : chat.ShowIncomingMessageAuthorName
            };
            author.SetBinding(Label.TextProperty, "Author.Name");
            var text = new Label();
            text.SetBinding(Label.TextProperty, nameof(TextMessage.Text));
            var time = new Label
            {
                IsVisible = outgoing ? chat.ShowOutgoingMessageTimestamp : chat.ShowIncomingMessageTimestamp
            };
            string format = outgoing ? chat.OutgoingMessageTimestampFormat : chat.IncomingMessageTimestampFormat;
            time.SetBinding(Label.TextProperty, nameof(TextMessage.DateTime), stringFormat: "{0:" + format + "}");
            return new ViewCell
            {
                View = new StackLayout
                {
                    HorizontalOptions = outgoing ? LayoutOptions.End : LayoutOptions.Start,
                    Children = { author, text, time }
                }
            };
        }
    }
}
