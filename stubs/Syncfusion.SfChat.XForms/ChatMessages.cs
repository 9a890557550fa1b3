// Stand-in for Syncfusion SfChat's message types (the package is not served here): a text message
// with its author and time, and the arguments of sending and tapping one.
using System;

namespace Syncfusion.XForms.Chat
{
    public class Author
    {
        public string Name { get; set; }

        public string Avatar { get; set; }
    }

    public class TextMessage
    {
        public string Text { get; set; }

        public Author Author { get; set; }

        public DateTime DateTime { get; set; }

        /// <summary>
        /// Data of the app's own that travels with the message.
        /// </summary>
        public object BindingContext { get; set; }
    }

    public class SendMessageEventArgs : EventArgs
    {
        public SendMessageEventArgs(TextMessage message)
        {
            Message = message;
        }

        public TextMessage Message { get; }

        /// <summary>
        /// Set by a handler that deals with the message itself, so the chat neither adds it to
        /// Messages nor clears the editor.
        /// </summary>
        public bool Handled { get; set; }
    }

    public class MessageTappedEventArgs : EventArgs
    {
        public MessageTappedEventArgs(object message)
        {
            Message = message;
        }

        public object Message { get; }
    }
}
