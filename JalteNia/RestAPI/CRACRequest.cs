/*
 * Declares the request shapes sent to the API as classes nested in CRACRequest, which CRACMethods
 * imports with using static. All but AttachmentRequest are serialized by Json.NET, with their
 * property names as the JSON keys.
 */
using System;

namespace JalteNia.RestAPI
{
    public class CRACRequest
    {
        /// <summary>
        /// DeviceId and AppDeveloperKey may be left null or empty; CRACMethods.AuthRequest fills
        /// them from Security before posting.
        /// </summary>
        public class AuthRequest
        {
            public string Username { get; set; }
            public string Password { get; set; }
            public string DeviceId { get; set; }
            public string AppDeveloperKey { get; set; }
        }

        public class ReferralRequest
        {
            public string PostID { get; set; }
            public int PatientID { get; set; }
            public string Body { get; set; }
            public string Summary { get; set; }
            public int Urgency { get; set; }
            public int TotalAttachments { get; set; }
            public DateTime DateTime { get; set; }
        }

        public class XrayRequest
        {
            public string PostID { get; set; }
            public int PatientID { get; set; }
            public string LNMP { get; set; }
            public string FormType { get; set; }
            public string HealthFacility { get; set; }
            public string WardOp { get; set; }
            public string MOInCharge { get; set; }
            public string PrevXRays { get; set; }
            public string XRayRequested { get; set; }
            public string History { get; set; }
            public string HistOfMineWork { get; set; }
            public string HistOfMineWorkOther { get; set; }
            public DateTime DateTime { get; set; }
        }

        /// <summary>
        /// Not serialized: source is a local file path whose file is uploaded, and the two counts
        /// and CaptureDateTimeUTC travel as Content-Disposition parameters.
        /// </summary>
        public class AttachmentRequest
        {
            public string PostID { get; set; }
            public int PatientID { get; set; }
            public string source { get; set; }
            public int TotalAttachments { get; set; }
            public int AttachmentInstanceCount { get; set; }
            public DateTime CaptureDateTimeUTC { get; set; }
        }
    }
}
