/*
 * Checks the messages screens of a signed-in student: starting a conversation with a contact, a
 * contact search with no match, and opening a message's attachment. Each test scripts commands
 * through the shared fixture. The Screen helper returns what followed the last run of a command,
 * and CommunityTests uses it too.
 */
using System;
using System.Linq;
using Xunit;

namespace FormsApp.Tests
{
    /// <summary>
    /// Messages: conversations, a new conversation with a contact, sending, and a message's attachment.
    /// </summary>
    [Collection("Portal")]
    public class MessagesTests
    {
        private readonly PortalFixture portal;

        public MessagesTests(PortalFixture portal)
        {
            this.portal = portal;
        }

        [Fact]
        public void NewMessageToAContactShowsInTheConversation()
        {
            // A random suffix makes the message unique on the shared server.
            string message = "Science fair " + Guid.NewGuid().ToString("N").Substring(0, 6);

            string text = portal.Run(PortalFixture.SignIn.Concat(new[]
            {
                "tap Messages", "tap button #2", "tap S. Moore", "type #1 " + message, "tap button #1", "tap Dr S. Moore"
            }).ToArray());

            // Button #1 returns to the conversation list, which must show the contact with the new
            // message as its preview.
            string list = Screen(text, "> tap button #1");
            Assert.Contains("== ConversationListPage", list);
            Assert.Contains("Dr S. Moore\n  " + message, list);
            string conversation = Screen(text, "> tap Dr S. Moore");
            Assert.Contains("== MessageDetailPage ==", conversation);
            Assert.Contains(message, conversation);
        }

        [Fact]
        public void ContactSearchWithoutMatchSaysNoDataFound()
        {
            string text = portal.Run(PortalFixture.SignIn.Concat(new[] { "tap Messages", "tap button #2", "type Search Zebedee" }).ToArray());

            Assert.Contains("No data found.", Screen(text, "> type Search Zebedee"));
        }

        [Fact]
        public void TappingAnAttachmentOpensItsFile()
        {
            string text = portal.Run(PortalFixture.SignIn.Concat(new[] { "tap Messages", "tap Ms R. Patel", "tap reading-list.txt" }).ToArray());

            string opened = Screen(text, "> tap reading-list.txt");
            // If the marker is missing, IndexOf gives -1, so start is one less than the marker
            // length, which the next assertion catches.
            int start = opened.IndexOf("[phone] opened ", StringComparison.Ordinal) + "[phone] opened ".Length;
            Assert.True(start >= "[phone] opened ".Length, opened);
            string path = opened.Substring(start, opened.IndexOf(" in the viewer", start, StringComparison.Ordinal) - start);
            // Reads the file the viewer was given, so the attachment's content was really written.
            Assert.Contains("3. The Hobbit", System.IO.File.ReadAllText(path));
        }

        /// <summary>The screens that followed the given command.</summary>
        internal static string Screen(string text, string command)
        {
            // Uses the last occurrence, so a command run several times gives the screens of its
            // final run; callers pass the "> " prefix themselves.
            int start = text.LastIndexOf(command + "\n", StringComparison.Ordinal);
            Assert.True(start >= 0, text);
            int end = text.IndexOf("\n> ", start + command.Length, StringComparison.Ordinal);
            return end < 0 ? text.Substring(start) : text.Substring(start, end - start);
        }
    }
}
