/*
 * Sends homework fields, a flag and ids to api/UserApp/PutGetHomeWork as one GET query and returns
 * the raw response text.
 */
namespace StudentApp.RestControllerTeacher;

using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

internal class PutGetHomeWorkController
{
    public async Task<string> GetAll(long TeacherId = 0, int flag = 0, string Title = null, string Text = null,
                                     string File = null, int Id = 0, int TeacherClassId = 0)
    {
        // Remains empty if the request throws; null signals a non-success status.
        string content = "";
        try
        {
            HttpClient client = new HttpClient();
            // The endpoint path below is relative to this base address.
            client.BaseAddress = new Uri(App.AppSiteUrl);

            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("Application/json"));
            // Title, Text and File are escaped after null becomes empty, so a File of "docs/a
            // b.pdf" goes out as docs%2Fa%20b.pdf and the whole Text travels inside the URL.
            var response = await client.GetAsync("api/UserApp/PutGetHomeWork" +
                                                 "?TeacherId=" + TeacherId.ToString() +
                                                 "&flag=" + flag.ToString() +
                                                 "&Title=" + Uri.EscapeDataString(Title ?? "") +
                                                 "&Text=" + Uri.EscapeDataString(Text ?? "") +
                                                 "&File=" + Uri.EscapeDataString(File ?? "") +
                                                 "&Id=" + Id.ToString() +
                                                 "&TeacherClassId=" + TeacherClassId.ToString());
            // The body is read only for 2xx statuses.
            if (response.IsSuccessStatusCode)
            {
                content = await response.Content.ReadAsStringAsync();
            }
            else
            {
                content = null;
            }
        }
        catch
        {

        }
        return content;
    }
}
