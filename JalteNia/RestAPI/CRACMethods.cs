/*
 * Wraps the server's REST API. Each public method builds an absolute URL from a base address and a
 * versioned path, usually embedding the user's latest auth token, then hands off to the generic
 * PostAsync or GetAsync. Those helpers share one static HttpClient, created lazily on first use.
 * They serialize the request to JSON unless a body is supplied, and deserialize a successful reply
 * into the requested type. A non-success status or any exception yields a freshly constructed
 * default response instead of throwing; exceptions are reported through VSAppCenter.TrackError.
 */
using Newtonsoft.Json;
using JalteNia.DataModels.Models;
using static JalteNia.RestAPI.CRACRequest;
using static JalteNia.RestAPI.CRACResponse;
using SOMEnterprise;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace JalteNia.RestAPI
{
    public class CRACMethods
    {
        /// <summary>
        /// Static, so one HttpClient is shared by every CRACMethods instance and reused across
        /// calls, even though callers construct a new instance for each request.
        /// </summary>
        private static HttpClient _hClient
        {
            get; set;
        }

        public CRACMethods()
        {
        }

        /// <summary>
        /// Runs the construction on the thread pool and always returns true; callers ignore the
        /// result and rely on _hClient being set afterwards.
        /// </summary>
        private async Task<bool> CreateNewHttpClient()
        {
            return await Task.Run(() =>
            {
                _hClient = new HttpClient();
                return true;
            });
        }

        /// <summary>
        /// Returns a new TResponse rather than null or an exception when the status is not a
        /// success or anything throws, so a caller cannot tell a failed call from an empty reply.
        /// When data is given it is posted as-is and request is not serialized at all.
        /// </summary>
        private async Task<TResponse> PostAsync<TResponse, TRequest>(TRequest request, string urlEndpoint, HttpContent data = null)
            where TResponse : new()
        {
            var defaultResponse = new TResponse();
            if (_hClient == null)
            {
                await CreateNewHttpClient();
                // The 90-minute timeout is applied only when the client is first created on this
                // path; a client first created by GetAsync keeps HttpClient's default timeout.
                _hClient.Timeout = TimeSpan.FromMinutes(90);
            }
            return await Task.Run(async () =>
            {
                try
                {
                    if (data == null)
                    {
                        var json = JsonConvert.SerializeObject(request);
                        data = new StringContent(json, Encoding.UTF8, "application/json");
                    }
                    HttpResponseMessage response = await _hClient.PostAsync(urlEndpoint, data);
                    if (response.IsSuccessStatusCode)
                    {
                        // Json.NET returns null for a body that is the literal null, so callers
                        // can still receive null despite the default built above.
                        return JsonConvert.DeserializeObject<TResponse>(await response.Content.ReadAsStringAsync());
                    }
                }
                catch (Exception e)
                {
                    VSAppCenter.TrackError(e, new Dictionary<string, string>());
                }
                return defaultResponse;
            });
        }

        /// <summary>
        /// Same contract as PostAsync: any failure yields a new TResponse, which for a List type is
        /// an empty list.
        /// </summary>
        private async Task<TResponse> GetAsync<TResponse>(string urlEndpoint)
            where TResponse : new()
        {
            var defaultResponse = new TResponse();
            if (_hClient == null)
            {
                await CreateNewHttpClient();
            }
            return await Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await _hClient.GetAsync(urlEndpoint);
                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<TResponse>(await response.Content.ReadAsStringAsync());
                    }
                }
                catch (Exception e)
                {
                    VSAppCenter.TrackError(e, new Dictionary<string, string>());
                }
                return defaultResponse;
            });
        }

        #region Methods

        /// <summary>
        /// Attempt to authenticate a user by either Username/Password, or Token. Different response codes are returned for different reasons.
        /// </summary>
        public async Task<AuthResponse> AuthRequest(AuthRequest request, string SOEURL)
        {
            //Retrieve API Endpoint.
            var endPointFragment = "api/v4/auth";
            // Uri resolution treats SOEURL as a base, so if it lacks a trailing slash its last
            // path segment is replaced by the fragment rather than kept.
            string urlEndpoint = new Uri(new Uri(SOEURL), endPointFragment).ToString();
            // Missing key and device id are written onto the caller's own request object, so the
            // caller sees them set after the call.
            if(string.IsNullOrEmpty(request.AppDeveloperKey))
            {
                request.AppDeveloperKey = Security.SOEAppDeveloperKey;
            }
            if (string.IsNullOrEmpty(request.DeviceId))
            {
                request.DeviceId = Security.CurrentDeviceId;
            }
            return await PostAsync<AuthResponse, AuthRequest>(request, urlEndpoint);
        }

        /// <summary>
        /// Attempt to authenticate a user by either Username/Password, or Token. Different response codes are returned for different reasons.
        /// </summary>
        public async Task<AuthResponse> AuthValidRequest(string AuthToken, string SOEURL)
        {
            //Retrieve API Endpoint.
            var endPointFragment = "api/v4/Auth/" + AuthToken;
            // The token is placed into the path without escaping.
            string urlEndpoint = new Uri(new Uri(SOEURL), endPointFragment).ToString();
            return await GetAsync<AuthResponse>(urlEndpoint);
        }

        public async Task<ReferralResponse> SubmitPatientVisitForm(ReferralRequest request, User author)
        {
            // These two submit methods use author.SOEURL as the base, while SiteRequest and
            // PatientRequest use Security.SOEURL.
            var token = await Security.GetLatestUserAuthToken(author);
            //Retrieve API Endpoint.
            var endPointFragment = "api/v4/Referral/" + token;
            string urlEndpoint = new Uri(new Uri(author.SOEURL), endPointFragment).ToString();

            return await PostAsync<ReferralResponse, ReferralRequest>(request, urlEndpoint);
        }

        public async Task<XrayResponse> SubmitXrayForm(XrayRequest request, User author)
        {
            var token = await Security.GetLatestUserAuthToken(author);
            //Retrieve API Endpoint.
            var endPointFragment = "api/v4/Xray/" + token;
            string urlEndpoint = new Uri(new Uri(author.SOEURL), endPointFragment).ToString();

            return await PostAsync<XrayResponse, XrayRequest>(request, urlEndpoint);
        }

        public async Task<AttachmentResponse> SubmitAttachment(AttachmentRequest request, User author)
        {
            try
            {
                var token = await Security.GetLatestUserAuthToken(author);
                //Retrieve API Endpoint.
                var endPointFragment = "api/v4/upload/" + token + "/" + request.PostID + "?By=Referral";
                string urlEndpoint = new Uri(new Uri(author.SOEURL), endPointFragment).ToString();

                // The file is read whole into memory and always labelled image/jpeg, whatever its
                // extension.
                var multipartFormDataContent = new MultipartFormDataContent();
                var imageContent = new ByteArrayContent(File.ReadAllBytes(request.source));
                imageContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("image/jpeg");
                String imageFileName = Path.GetFileName(request.source);
                // The file name serves as both the form field name and the file name. Add also
                // creates the ContentDisposition header that the next lines extend, so those lines
                // must follow it.
                multipartFormDataContent.Add(imageContent, imageFileName, imageFileName);
                imageContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("totalattachments", request.TotalAttachments.ToString()));
                imageContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("AttachmentInstanceCount", request.AttachmentInstanceCount.ToString()));
                // Formatted with the invariant culture's calendar. For example, 14:05:09 UTC on 3
                // March 2021 is sent as 03-03-2021-14-05-09.
                imageContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("CaptureDateTimeUTC", request.CaptureDateTimeUTC.ToString("MM-dd-yyyy-HH-mm-ss", System.Globalization.CultureInfo.InvariantCulture)));
                // Passing the multipart body makes PostAsync skip JSON, so the request's fields
                // reach the server only through the URL and these header parameters.
                return await PostAsync<AttachmentResponse, AttachmentRequest>(request, urlEndpoint, multipartFormDataContent);
            }
            catch(Exception e)
            {
                VSAppCenter.TrackError(e, new Dictionary<string, string>());
            }

            // Reached only when building the upload throws, for example when the file at
            // request.source can't be read; a failed post instead returns an AttachmentResponse
            // whose Status is null.
            return new AttachmentResponse() { Status = "BAD" };
        }

        public async Task<List<SiteResponse>> SiteRequest(User author)
        {
            var token = await Security.GetLatestUserAuthToken(author);
            //Retrieve API Endpoint.
            var endPointFragment = "api/v4/sites/" + token + "/0?By=SiteRecursive";
            string urlEndpoint = new Uri(new Uri(Security.SOEURL), endPointFragment).ToString();
            return await GetAsync<List<SiteResponse>>(urlEndpoint);
        }

        public async Task<List<PatientResponse>> PatientRequest(User author, string searchTerm)
        {
            var token = await Security.GetLatestUserAuthToken(author);
            var endPointFragment = "";

            // With no search term, lists patients of the current site. Otherwise site -1 is sent
            // with the lower-cased term escaped into the query.
            if (string.IsNullOrEmpty(searchTerm))
            {
                //Retrieve API Endpoint.
                endPointFragment = "api/v4/patients/" + token + "/" + Security.CurrentSiteID.ToString() + "?By=Site";
            }
            else
            {
                //Retrieve API Endpoint.
                endPointFragment = "api/v4/patients/" + token + "/-1?By=Search-" + Uri.EscapeDataString(searchTerm.ToLower());
            }

            string urlEndpoint = new Uri(new Uri(Security.SOEURL), endPointFragment).ToString();

            return await GetAsync<List<PatientResponse>>(urlEndpoint);
        }

        #endregion Methods
    }
}
