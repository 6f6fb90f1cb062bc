/*
 * Declares the response shapes that Json.NET fills from the API's JSON, nested in CRACResponse for
 * use by CRACMethods. CRACMethods returns a freshly constructed instance on failure, so after a
 * failed call every property holds its default of 0, false or null.
 */
namespace JalteNia.RestAPI
{
    public class CRACResponse
    {
        /// <summary>
        /// On a failed call AuthToken is null and UserID is 0.
        /// </summary>
        public class AuthResponse
        {
            public int UserID { get; set; }
            public string AuthToken { get; set; }
            public bool HitServer { get; set; }
            public bool IsPatient { get; set; }
            public int PatientID { get; set; }
            public string PatientFirstname { get; set; }
            public string PatientLastname { get; set; }
            public string PatientVisibleId { get; set; }
            public bool IsBotswanaUser { get; set; }
        }

        public class PatientResponse
        {
            public int PatientID { get; set; }
            public int SiteID { get; set; }
            public int Author_UserID { get; set; }
            public string VisibleID { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string Gender { get; set; }
            public string Email { get; set; }
            public string DOB { get; set; }
            public string SiteName { get; set; }
        }

        /// <summary>
        /// SelectSiteFormViewModel sorts these by Name before display.
        /// </summary>
        public class SiteResponse
        {
            public int SiteID { get; set; }
            public int Parent_SiteID { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public bool IsBotswanaSite { get; set; }

        }

        public class ReferralResponse
        {
            public int ReferralID { get; set; }
            public int PatientID { get; set; }
            public string PostID { get; set; }

        }

        public class XrayResponse
        {
            public int XrayID { get; set; }
            public int PatientID { get; set; }
            public string PostID { get; set; }

        }

        /// <summary>
        /// Status is "BAD" when SubmitAttachment fails before posting, and null when the post
        /// itself throws or returns a non-success status.
        /// </summary>
        public class AttachmentResponse
        {
            public string Status { get; set; }
            public string ResKey { get; set; }
        }
    }
}
