/*
 * Reads and changes club and trip data for the selected account. Each method builds a path from
 * Global.SelectedUserDetailModel.Id or the given ids, calls the shared GET helper and deserializes
 * the reply. The listing methods unwrap the Table list of the response. On an empty reply or any
 * exception, the detail and attachment methods return an empty object and the enrolment methods
 * return false, so no exception reaches callers. Enrolling and joining a waiting list are also
 * sent as GET requests.
 */
using Newtonsoft.Json;
using Serilog;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Models.Clubs;
using StudentApp.SupportingFiles;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace StudentApp.DataAccess
{
    public class ClubsDataAccess
    {
        /// <summary>
        /// Global.SelectedUserDetailModel must be set; if it is null, building the path throws and
        /// the catch returns an empty list.
        /// </summary>
        public static async Task<List<ClubDetails>> GetEnrolledClubs()
        {
            try
            {
                var url = $"api/v1/vle/clubsandtrips/Enrolled/{Global.SelectedUserDetailModel.Id}";
                var response = await DataAccess.CallURLEncodedGetAPI(url);
                if (!string.IsNullOrEmpty(response))
                {
                    var result = JsonConvert.DeserializeObject<ClubDetailResponse>(response);
                    var clubs = result?.Table;
                    // A reply without a Table leaves clubs null and makes this loop throw, so the
                    // catch returns an empty list.
                    foreach (var club in clubs)
                    {
                        // A positive SessionLength overrides Duration: SessionLength 90 sets
                        // Duration to 90, while zero or a negative value keeps the Duration sent
                        // by the server.
                        if (club.SessionLength > 0)
                        {
                            club.Duration = club.SessionLength;
                        }
                    }
                    return clubs;
                }
                else
                {
                    return new List<ClubDetails>();
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "GetEnrolledClubs failed!");
                return new List<ClubDetails>();
            }
        }

        public static async Task<List<ClubDetails>> GetAvailableClubs()
        {
            try
            {
                var url = $"api/v1/vle/clubsandtrips/Available/{Global.SelectedUserDetailModel.Id}";
                var response = await DataAccess.CallURLEncodedGetAPI(url);
                if (!string.IsNullOrEmpty(response))
                {
                    var result = JsonConvert.DeserializeObject<ClubDetailResponse>(response);
                    // Unlike the enrolled and waiting-list calls, Duration is kept as sent, and a
                    // reply without a Table returns null rather than an empty list.
                    return result?.Table;
                }
                else
                {
                    return new List<ClubDetails>();
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "GetAvailableClubs failed!");
                return new List<ClubDetails>();
            }
        }

        public static async Task<List<ClubDetails>> GetWaitingListClubs()
        {
            try
            {
                var url = $"api/v1/vle/clubsandtrips/WaitingList/{Global.SelectedUserDetailModel.Id}";
                var response = await DataAccess.CallURLEncodedGetAPI(url);
                if (!string.IsNullOrEmpty(response))
                {
                    var result = JsonConvert.DeserializeObject<ClubDetailResponse>(response);
                    var clubs = result?.Table;
                    // Copies SessionLength into Duration in the same way as for enrolled clubs.
                    foreach (var club in clubs)
                    {
                        if (club.SessionLength > 0)
                        {
                            club.Duration = club.SessionLength;
                        }
                    }
                    return clubs;
                }
                else
                {
                    return new List<ClubDetails>();
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "GetWaitingListClubs failed!");
                return new List<ClubDetails>();
            }
        }

        public static async Task<ClubInformationViewModel> GetClubDetails(int clubId)
        {
            try
            {
                // An empty reply gives a blank ClubInformationViewModel rather than null, so
                // callers can bind it directly.
                var url = $"api/v1/vle/clubsandtrips/GetClubDetail/{clubId}/{Global.SelectedUserDetailModel.Id}";
                var response = await DataAccess.CallURLEncodedGetAPI(url);
                if (!string.IsNullOrEmpty(response))
                {
                    var result = JsonConvert.DeserializeObject<ClubInformationViewModel>(response);
                    return result;
                }
                else
                {
                    return new ClubInformationViewModel();
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "GetClubDetails failed!");
                return new ClubInformationViewModel();
            }
        }

        public static async Task<ClubAttachment> GetClubAttachment(int clubId, int attachmentId)
        {
            try
            {
                // The path uses only the club and attachment ids, so this call does not depend on
                // the selected user.
                var url = $"api/v1/vle/clubsandtrips/GetClubAttachments/{clubId}/{attachmentId}";
                var response = await DataAccess.CallURLEncodedGetAPI(url);
                if (!string.IsNullOrEmpty(response))
                {
                    var result = JsonConvert.DeserializeObject<ClubAttachment>(response);
                    return result;
                }
                else
                {
                    return new ClubAttachment();
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "GetClubAttachment failed!");
                return new ClubAttachment();
            }
        }

        /// <summary>
        /// The reply body is parsed as a JSON boolean, for example true. An empty reply or any
        /// exception, including a body that is not a boolean, gives false.
        /// </summary>
        public static async Task<bool> EnrollClub(int clubId)
        {
            try
            {
                var url = $"api/v1/vle/clubsandtrips/CheckAndEnrolStudent/{clubId}/{Global.SelectedUserDetailModel.Id}";
                var response = await DataAccess.CallURLEncodedGetAPI(url);
                if (!string.IsNullOrEmpty(response))
                {
                    var result = JsonConvert.DeserializeObject<bool>(response);
                    return result;
                }
                else return false;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "GetClubAttachment failed!");
                return false;
            }
        }

        /// <summary>
        /// Adds the selected student to the club's waiting list and handles the boolean reply the
        /// same way as EnrollClub.
        /// </summary>
        public static async Task<bool> EnrollWaitingList(int clubId)
        {
            try
            {
                var url = $"api/v1/vle/clubsandtrips/AddToClubWaitingList/{clubId}/{Global.SelectedUserDetailModel.Id}";
                var response = await DataAccess.CallURLEncodedGetAPI(url);
                if (!string.IsNullOrEmpty(response))
                {
                    var result = JsonConvert.DeserializeObject<bool>(response);
                    return result;
                }
                else return false;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "GetClubAttachment failed!");
                return false;
            }
        }
    }
}
