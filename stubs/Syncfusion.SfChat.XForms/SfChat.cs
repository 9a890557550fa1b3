// Stand-in for Syncfusion SfChat (the package is not served here): a list of the bound Messages,
// each shown through MessageTemplate (by default the chat's own cells), an attachment button, an
// editor and a send button. Send raises SendMessage and, unless a handler marks it handled, adds
// the message to Messages and clears the editor; a tapped message goes to MessageTappedCommand.
using System;
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.Chat
{
    public class SfChat : ContentView
    {
        public static readonly BindableProperty MessagesProperty =
            BindableProperty.Create(nameof(Messages), typeof(IList), typeof(SfChat), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SfChat)bindable).messageList.ItemsSource = (IList)newValue);

        public static readonly BindableProperty CurrentUserProperty =
            BindableProperty.Create(nameof(CurrentUser), typeof(Author), typeof(SfChat), null);

        public static readonly BindableProperty MessageTemplateProperty =
            BindableProperty.Create(nameof(MessageTemplate), typeof(DataTemplate), typeof(SfChat), null,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var chat = (SfChat)bindable;
                    chat.messageList.ItemTemplate = (DataTemplate)newValue ?? new ChatMessageTemplateSelector(chat);
                });

        public static readonly BindableProperty AttachmentButtonCommandProperty =
            BindableProperty.Create(nameof(AttachmentButtonCommand), typeof(ICommand), typeof(SfChat), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SfChat)bindable).attachmentButton.Command = (ICommand)newValue);

        public static readonly BindableProperty MessageTappedCommandProperty =
            BindableProperty.Create(nameof(MessageTappedCommand), typeof(ICommand), typeof(SfChat), null);

        public static readonly BindableProperty ShowAttachmentButtonProperty =
            BindableProperty.Create(nameof(ShowAttachmentButton), typeof(bool), typeof(SfChat), false,
                propertyChanged: (bindable, oldValue, newValue) => ((SfChat)bindable).attachmentButton.IsVisible = (bool)newValue);

        public static readonly BindableProperty ShowTimeBreakProperty =
            BindableProperty.Create(nameof(ShowTimeBreak), typeof(bool), typeof(SfChat), false);

        public static readonly BindableProperty ShowIncomingMessageAuthorNameProperty =
            BindableProperty.Create(nameof(ShowIncomingMessageAuthorName), typeof(bool), typeof(SfChat), false);

        public static readonly BindableProperty ShowOutgoingMessageAuthorNameProperty =
            BindableProperty.Create(nameof(ShowOutgoingMessageAuthorName), typeof(bool), typeof(SfChat), false);

        public static readonly BindableProperty ShowIncomingMessageTimestampProperty =
            BindableProperty.Create(nameof(ShowIncomingMessageTimestamp), typeof(bool), typeof(SfChat), false);

        public static readonly BindableProperty ShowOutgoingMessageTimestampProperty =
            BindableProperty.Create(nameof(ShowOutgoingMessageTimestamp), typeof(bool), typeof(SfChat), false);

        public static readonly BindableProperty IncomingMessageTimestampFormatProperty =
            BindableProperty.Create(nameof(IncomingMessageTimestampFormat), typeof(string), typeof(SfChat), "t");

        public static readonly BindableProperty OutgoingMessageTimestampFormatProperty =
            BindableProperty.Create(nameof(OutgoingMessageTimestampFormat), typeof(string), typeof(SfChat), "t");

        public static readonly BindableProperty ShowIncomingMessageAvatarProperty =
            BindableProperty.Create(nameof(ShowIncomingMessageAvatar), typeof(bool), typeof(SfChat), true);

        public static readonly BindableProperty ShowOutgoingMessageAvatarProperty =
            BindableProperty.Create(nameof(ShowOutgoingMessageAvatar), typeof(bool), typeof(SfChat), true);

        // Recycled cells let MessageTemplate replace the default template selector (a retained list refuses that).
        private readonly ListView messageList = new ListView(ListViewCachingStrategy.RecycleElement) { HasUnevenRows = true, VerticalOptions = LayoutOptions.FillAndExpand };
        private readonly Button attachmentButton = new Button { Text = "Attach", IsVisible = false };
        private readonly Button sendButton = new Button { Text = "Send" };

        public SfChat()
        {
            messageList.ItemTemplate = new ChatMessageTemplateSelector(this);
            messageList.ItemTapped += (sender, e) =>
            {
                messageList.SelectedItem = null;
                var args = new MessageTappedEventArgs(e.Item);
                if (MessageTappedCommand != null && MessageTappedCommand.CanExecute(args))
                {
                    MessageTappedCommand.Execute(args);
                }
            };
            sendButton.Clicked += (sender, e) => Send();
            Editor = new Editor { Placeholder = "Type a message", HorizontalOptions = LayoutOptions.FillAndExpand };
            Content = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    messageList,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { attachmentButton, Editor, sendButton }
                    }
                }
            };
        }

        public event EventHandler<SendMessageEventArgs> SendMessage;

        /// <summary>
        /// Where the user types the message to send.
        /// </summary>
        public Editor Editor { get; }

        public IList Messages
        {
            get => (IList)GetValue(MessagesProperty);
            set => SetValue(MessagesProperty, value);
        }

        /// <summary>
        /// The author of the messages sent here; messages by this author are outgoing.
        /// </summary>
        public Author CurrentUser
        {
            get => (Author)GetValue(CurrentUserProperty);
            set => SetValue(CurrentUserProperty, value);
        }

        public DataTemplate MessageTemplate
        {
            get => (DataTemplate)GetValue(MessageTemplateProperty);
            set => SetValue(MessageTemplateProperty, value);
        }

        public ICommand AttachmentButtonCommand
        {
            get => (ICommand)GetValue(AttachmentButtonCommandProperty);
            set => SetValue(AttachmentButtonCommandProperty, value);
        }

        /// <summary>
        /// Executed with a MessageTappedEventArgs when a message is tapped.
        /// </summary>
        public ICommand MessageTappedCommand
        {
            get => (ICommand)GetValue(MessageTappedCommandProperty);
            set => SetValue(MessageTappedCommandProperty, value);
        }

        public bool ShowAttachmentButton
        {
            get => (bool)GetValue(ShowAttachmentButtonProperty);
            set => SetValue(ShowAttachmentButtonProperty, value);
        }

        /// <summary>
        /// Kept as the page sets it; this stand-in draws no date lines between days.
        /// </summary>
        public bool ShowTimeBreak
        {
            get => (bool)GetValue(ShowTimeBreakProperty);
            set => SetValue(ShowTimeBreakProperty, value);
        }

        public bool ShowIncomingMessageAuthorName
        {
            get => (bool)GetValue(ShowIncomingMessageAuthorNameProperty);
            set => SetValue(ShowIncomingMessageAuthorNameProperty, value);
        }

        public bool ShowOutgoingMessageAuthorName
        {
            get => (bool)GetValue(ShowOutgoingMessageAuthorNameProperty);
            set => SetValue(ShowOutgoingMessageAuthorNameProperty, value);
        }

        public bool ShowIncomingMessageTimestamp
        {
            get => (bool)GetValue(ShowIncomingMessageTimestampProperty);
            set => SetValue(ShowIncomingMessageTimestampProperty, value);
        }

        public bool ShowOutgoingMessageTimestamp
        {
            get => (bool)GetValue(ShowOutgoingMessageTimestampProperty);
            set => SetValue(ShowOutgoingMessageTimestampProperty, value);
        }

        public string IncomingMessageTimestampFormat
        {
            get => (string)GetValue(IncomingMessageTimestampFormatProperty);
            set => SetValue(IncomingMessageTimestampFormatProperty, value);
        }

        public string OutgoingMessageTimestampFormat
        {
            get => (string)GetValue(OutgoingMessageTimestampFormatProperty);
            set => SetValue(OutgoingMessageTimestampFormatProperty, value);
        }

        /// <summary>
        /// Kept as the page sets it, as is ShowOutgoingMessageAvatar; this stand-in shows no avatars.
        /// </summary>
        public bool ShowIncomingMessageAvatar
        {
            get => (bool)GetValue(ShowIncomingMessageAvatarProperty);
            set => SetValue(ShowIncomingMessageAvatarProperty, value);
        }

        public bool ShowOutgoingMessageAvatar
        {
            get => (bool)GetValue(ShowOutgoingMessageAvatarProperty);
            set => SetValue(ShowOutgoingMessageAvatarProperty, value);
        }

        private void Send()
        {
            if (string.IsNullOrWhiteSpace(Editor.Text))
            {
                return;
            }
            var message = new TextMessage { Text = Editor.Text, Author = CurrentUser, DateTime = DateTime.Now };
            var args = new SendMessageEventArgs(message);
            SendMessage?.Invoke(this, args);
            if (!args.Handled)
            {
                Messages?.Add(message);
                Editor.Text = string.Empty;
            }
        }
    }
}
