/*
 * Calls the person messaging endpoints for the selected user: recipient search, conversation
 * history, sending, marking read and fetching attachment data. Loading conversations also
 * post-processes them. Each message body goes through FormatURLString to turn bare links into
 * anchor tags, and each attachment becomes an extra pseudo-message appended to its conversation.
 * Failures are logged and mapped to empty lists or null, depending on the call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using System.Net.Http;
using System.Linq;

namespace StudentApp.DataAccess
{
    public class MessagesDataAccess
    {
        public MessagesDataAccess()
        {
        }

        public static async System.Threading.Tasks.Task<List<Staff>> CallGetStudentContactListAPI(string recipientType, string pageSize, string pageNumber, string searchPhrase = null)
        {
            try
            {
                // The route tail is recipientType/pageSize/pageNumber/, with the search phrase
                // added as one more segment when it is given. For example, staff, 20 and 1 give
                // staff/20/1/.
                var URL = recipientType + "/" + pageSize + "/" + pageNumber + "/";

                if (searchPhrase != null)
                {
                    URL += searchPhrase + "/";
                }

                var studentContactListString = await DataAccess.CallURLEncodedGetAPI("api/v1/person/" + Global.SelectedUserDetailModel.Id + "/messages/recipients/" + URL);
                var APIContactListDataModel = JsonConvert.DeserializeObject<PersonAPIResponceModel>(studentContactListString);

                // Only the Staff list is returned. A null body makes this line throw, so the
                // caller gets an empty list, the same as on any other failure.
                return APIContactListDataModel.Staff;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "CallGetStudentContactListAPI failed!");
                return new List<Staff>();
            }
        }

        public static async System.Threading.Tasks.Task<List<Conversation>> CallGetconversationsAPI()
        {
            try
            {
                var conversationsString = await DataAccess.CallURLEncodedGetAPI("api/v1/person/" + Global.SelectedUserDetailModel.Id + "/conversations");
                var conversationsData = JsonConvert.DeserializeObject<ConversationsModel>(conversationsString);
                // Null is returned when the response or its conversation list is empty, whereas an
                // exception returns an empty list.
                if (conversationsData != null && conversationsData.Conversations.Count > 0)
                {
                    List<Messages> listOfMessages = new List<Messages>();
                    foreach (Conversation conversation in conversationsData.Conversations)
                    {

                        foreach (Messages messages in conversation.Messages)
                        {
                            // FormatURLString is an instance method, so a throwaway instance is
                            // created for each message.
                            messages.MessageFormattedString = new MessagesDataAccess().FormatURLString(messages.Message);
                            messages.ShowMessageDetails = true;
                            if (conversationsData.MessageAttachments != null && conversationsData.MessageAttachments.Count > 0)
                            {
                                foreach (MessageAttachments attachments in conversationsData.MessageAttachments)
                                {

                                    // Each attachment whose MessageID equals this message's id
                                    // becomes a separate Messages entry showing the file name. It
                                    // carries the attachment id and the parent's recipient name,
                                    // read flag, date and mode, with ShowMessageDetails false
                                    // where real messages get true.
                                    if (attachments.MessageID == messages.MessageId)
                                    {
                                        Messages message = new Messages();
                                        message.Message = attachments.FileName;
                                        message.MessageFormattedString = attachments.FileName;
                                        message.AttachmentID = attachments.AttachmentID;
                                        // LinkingRecipientID records which conversation the new
                                        // entry belongs to, because it is only added to one later.
                                        message.LinkingRecipientID = Convert.ToInt32(conversation.RecipientId);
                                        message.RecipientName = messages.RecipientName;
                                        message.IsRead = messages.IsRead;
                                        message.MessageDate = messages.MessageDate;
                                        message.Mode = messages.Mode;
                                        message.ShowMessageDetails = false;
                                        listOfMessages.Add(message);
                                    }
                                }
                            }
                        }
                    }

                    // Entries are added only after the loops, because adding to
                    // conversation.Messages while it is being enumerated would throw. Each entry
                    // goes to the end of the first conversation whose RecipientId matches, not
                    // next to its parent message.
                    if (listOfMessages != null && listOfMessages.Count > 0)
                    {
                        foreach (var att in listOfMessages)
                        {
                            var conversation =
                                conversationsData.Conversations.Where(x => x.RecipientId == att.LinkingRecipientID)
                                    .First();
                            conversation.Messages.Add(att);
                        }
                    }

                    return conversationsData.Conversations;
                }

                return null;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "CallGetconversationsAPI failed!");
                return new List<Conversation>();
            }

        }

        public static async System.Threading.Tasks.Task<string> CallSendMessageAPI(string messageID, string recipientIDs, string subject,string message)
        {
            try
            {
                var multiParameters = new Dictionary<string, string>();
                multiParameters.Add("MessageID", messageID);
                multiParameters.Add("SenderID", Global.SelectedUserDetailModel.Id.ToString());
                multiParameters.Add("Subject", subject);
                multiParameters.Add("Body", message);
                multiParameters.Add("IsRead", "False");
                var recipientIDsArray = new JArray();
                // The whole recipientIDs string becomes a single element of the JSON array; it is
                // not split.
                recipientIDsArray.Add(recipientIDs);
                var sendMessageString = await DataAccess.CallURLEncodedPostForAPIByteArrayData("api/v1/person/" + Global.SelectedUserDetailModel.Id + "/messages", multiParameters, null, null, recipientIDsArray);
                // The response is expected to be a JSON string literal, which
                // DeserializeObject<string> unwraps.
                var sendMessageDataModel = JsonConvert.DeserializeObject<string>(sendMessageString);
                return sendMessageDataModel;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "CallSendMessageAPI failed!");
                return null;
            }
        }

        public static async System.Threading.Tasks.Task<string> CallReadMessageAPI(string messageID)
        {
            try
            {
                // The conversation is marked read by posting to its route with a fixed true
                // segment, and the response is unwrapped as a JSON string.
                var sendMessageString = await DataAccess.CallURLEncodedPostAPI("api/v1/person/" + Global.SelectedUserDetailModel.Id + "/conversations/" + messageID + "/true");
                var sendMessageDataModel = JsonConvert.DeserializeObject<string>(sendMessageString);
                return sendMessageDataModel;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "CallReadMessageAPI failed!");
                return null;
            }
        }

        // Method use to format the body of link
        public string FormatURLString(string message)
        {
            try
            {

                // The pattern finds scheme-prefixed URLs, www-prefixed hosts and host/path forms.
                // The 500 ms timeout limits matching time; a timeout, or a null message, lands in
                // the catch, which returns the input unchanged.
                var r = new Regex("(?i)\\b((?:[a-z][\\w-]+:(?:/{1,3}|[a-z0-9%])|www\\d{0,3}[.]|[a-z0-9.\\-]+[.][a-z]{2,4}/)(?:[^\\s()<>]+|\\(([^\\s()<>]+|(\\([^\\s()<>]+\\)))*\\))+(?:\\(([^\\s()<>]+|(\\([^\\s()<>]+\\)))*\\)|[^\\s`!()\\[\\]{};:'\".,<>?«»“”‘’]))",
              RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(500));
                // Text that already contains an anchor is left as it is so links are not wrapped
                // twice; otherwise every match is wrapped.
                if (!message.Contains("<a href=") && r.IsMatch(message))
                {
                    message = r.Replace(message, m =>
                    {
                        var value = m.Value;
                        var newValue = value;
                        if (!value.Trim().StartsWith("http", StringComparison.OrdinalIgnoreCase))
                        {
                            newValue = "http://" + value;
                        }

                        newValue = "<a href=" + newValue + ">" + value + "</a>";
                        return newValue;
                    });
                }

                return message;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "FormatURLString failed!");
                return message;
            }
        }
        public async System.Threading.Tasks.Task<string> GetMessageAttahmentData(int attachmentID)
        {
            try
            {
                // The message id segment is always 0, so the attachment is looked up by
                // attachmentID alone under the selected person.
                var fileDataAsJsonString = await DataAccess.CallURLEncodedGetAPI(string.Format("/api/v1/person/{0}/messages/{1}/attachments/{2}", Global.SelectedUserDetailModel.Id, 0, attachmentID));
                // The body is a quoted string. Every double quote is removed rather than parsing
                // it as JSON, which leaves the file data text.
                string fileData = fileDataAsJsonString.Replace("\"", "");
                return fileData;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "GetMessageAttahmentData failed!");
                return null;
            }
        }
    }
}
