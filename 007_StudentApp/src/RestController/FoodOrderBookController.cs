/*
 * Puts all five arguments into one GET query and returns the raw body, null on an error status, or
 * an empty string when the request throws.
 */
namespace StudentApp.RestController;

/// <summary>
/// Fetches the food menu and a student's orders, and adds or changes an order; flag picks the action.
/// </summary>
internal class FoodOrderBookController
{
    #region MyMethods
    public async Task<string> GetAll(long StudentId=0, int OrderId=0, int FoodListsId=0, int Count=0, int flag=0)
    {
         string content = "";
        try
        {
            HttpClient cHttpClient = new HttpClient();
            cHttpClient.BaseAddress = new Uri(App.AppSiteUrl);

            cHttpClient.DefaultRequestHeaders.Accept.Clear();
            cHttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("Application/json"));

            // For StudentId 7, FoodListsId 3, Count 2 and flag 1 the path is
            // ...?StudentId=7&OrderId=0&FoodListsId=3&Count=2&flag=1; every value is sent even
            // when left at 0.
            HttpResponseMessage cHttpResponseMessage = await cHttpClient.GetAsync("api/UserApp/GetFoodOrderBook?StudentId=" + StudentId + "&OrderId=" + OrderId + "&FoodListsId=" + FoodListsId + "&Count=" + Count + "&flag=" + flag);
            if (cHttpResponseMessage.IsSuccessStatusCode)
            {
                content = await cHttpResponseMessage.Content.ReadAsStringAsync();
                return content;
			}
            else
			{
				return null;
			}
		}
        catch
        {
        }
		return content;
	}
	#endregion
}
