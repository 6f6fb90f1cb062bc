/*
 * Runs uploads as an Android foreground service that AndroidDevice.StartUploadManagerService
 * starts. OnStartCommand first posts an ongoing notification on a quiet, low-importance channel
 * and then runs StartUploadProcess on a background task. That method waits on Dal.uploadLock and
 * makes passes for as long as any forms or attachments are pending. Each pass submits pending
 * forms (the referral, then an X-ray request if the form has one), then attachments whose forms
 * are all uploaded, and the lists are fetched again before the next pass. Passes end when nothing
 * is pending or the failure flag in Notification is set; the method then runs clean-up, releases
 * the lock and stops the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using SOMEnterprise;
using JalteNia.Droid;
using JalteNia.Localization;
using JalteNia.DataModels.Models.FormModels;
using JalteNia.DataModels.ModelMethods.FormModelMethods;
using Notification = SOMEnterprise.Notification;

namespace JalteNia
{
    /// <summary>
    /// This is a long running service - it will attempt to try and catch as many uploads as possible.
    /// It will also notify the user about its status in the notification bar
    /// </summary>
    [Service(Label = "SOUploadService", Icon = "@drawable/Icon")]
    public class SOUploadService : Service
    {
        /// <summary>
        /// The channel is created and the foreground notification is built with this same id, so
        /// the two must match.
        /// </summary>
        public const string SILENT_CHANNEL_ID = "com.miteren.SOMHorizon";
        public const string SILENT_CHANNEL_NAME = "SOMobileEnterprise";

        /// <summary>
        /// A single client instance handles every referral, X-ray and attachment request this
        /// service sends.
        /// </summary>
        readonly RestAPI.CRACMethods CRACMethods = new RestAPI.CRACMethods();

        public override IBinder OnBind(Intent intent)
        {
            // Returning null means clients can only start this service and cannot bind to it.
            return null;
        }

        /// <summary>
        /// Low importance, no sound, no vibration and hidden lock-screen content keep the ongoing
        /// upload notification quiet. This runs on every start, before the notification is built.
        /// </summary>
        void createSilentChannel()
        {
            NotificationChannel chan = new NotificationChannel(SILENT_CHANNEL_ID, SILENT_CHANNEL_NAME, NotificationImportance.Low);
            chan.LockscreenVisibility = NotificationVisibility.Secret;
            chan.SetSound(null, null);
            chan.EnableVibration(false);
            NotificationManager manager = (NotificationManager)GetSystemService(Context.NotificationService);
            manager.CreateNotificationChannel(chan);
        }

        void StartForegroundService()
        {
            // MainActivity.Instance is the context passed to the notification builder.
            var activity = MainActivity.Instance;
            createSilentChannel();

            NotificationCompat.Builder compatBuilder = new NotificationCompat.Builder(activity, SILENT_CHANNEL_ID)
                        .SetDefaults(NotificationCompat.DefaultAll)                
                        .SetSmallIcon(17301589)
                        .SetSound(null)
                        .SetPriority(NotificationCompat.PriorityHigh)
                        .SetAutoCancel(false)
                        .SetContentTitle(AppResources.Title + " Upload")
                        .SetContentText("Upload in progress.")
                        .SetOngoing(true);

            // Promotes the service to the foreground with notification id 10000. This has to
            // happen soon after Context.StartForegroundService, which is why OnStartCommand does
            // it before any upload work begins.
            StartForeground(10000, compatBuilder.Build());
        }
         
        [return: GeneratedEnum]
        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            StartForegroundService();
            // Running the loop on a thread-pool task lets OnStartCommand return at once. A second
            // start command starts another task, which waits on Dal.uploadLock until the first run
            // releases it.
            System.Threading.Tasks.Task.Factory.StartNew(() => {
                StartUploadProcess();
            });

            return base.OnStartCommand(intent, flags, startId);
        }

        public async void StartUploadProcess()
        {
            // The lock is held for the whole run and released only at the end, after the database
            // clean-up.
            await Dal.uploadLock.WaitAsync();

            try
            {
                VSAppCenter.TrackEvent("Start Upload Service", new Dictionary<string, string>());
                Notification.ResetNotificationFailures();
                // Files are fetched (and compressed) before forms, so the forms' attachments load
                // with their compressed sources and saving a form does not undo that.
                var pendingFileUploads = await Bus.GetSortedPendingFileUploads();
                var pendingFormUploads = Dal.PatientVisitForms.GetAllPendingUploads();

                // A null list counts as empty, and the loop continues while either list has
                // entries.
                while ((pendingFormUploads != null && pendingFormUploads.Count > 0) || (pendingFileUploads != null && pendingFileUploads.Count > 0))
                {
                    // Once hasFailure is set, for example by an AllowUpload refusal in the
                    // previous pass, the run ends here.
                    if (Notification.hasFailure)
                        break;

                    try
                    {
                        // When Bus.AllowUpload() refuses, nothing is sent in this pass and
                        // hasFailure is set. After the lists are fetched again the wait is skipped
                        // and the loop exits at its next check.
                        if (!Bus.AllowUpload())
                        {
                            Notification.hasFailure = true;
                        }
                        else
                        {
                            // In every pass, forms go before attachments, because an attachment
                            // waits until each form with its PostId is uploaded.
                            foreach (PatientVisitForm pf in pendingFormUploads)
                            {

                                // A form without an XrayForm needs no X-ray request, so that part
                                // counts as done.
                                bool xrayUploaded = (pf.XrayForm == null ? true : false);

                                JalteNia.RestAPI.CRACRequest.ReferralRequest refReq = new RestAPI.CRACRequest.ReferralRequest()
                                {
                                    Body = pf.VisitReason,
                                    DateTime = DateTime.Now,
                                    PatientID = pf.PatientID,
                                    PostID = pf.PostId,
                                    Summary = "",
                                    Urgency = 1,
                                    TotalAttachments = pf.TotalAttachments
                                };

                                VSAppCenter.TrackEvent("AddToUploadQueue Form", new Dictionary<string, string>() { { "PostId", pf.PostId } });
                                // The referral is sent under the form's author. A null response or
                                // a ReferralID of zero or less takes the failure branch below.
                                var referralUploadResponse = await CRACMethods.SubmitPatientVisitForm(refReq, pf.Author);
                                // The X-ray request is sent only after the referral has been
                                // accepted with a positive id. If the X-ray upload fails, it counts
                                // as a failure of the form, which stays pending, and the referral is
                                // submitted again on the next pass.
                                if (referralUploadResponse != null && referralUploadResponse.ReferralID > 0)
                                {
                                    if (!xrayUploaded)
                                    {
                                        JalteNia.RestAPI.CRACRequest.XrayRequest xrayReq = new RestAPI.CRACRequest.XrayRequest()
                                        {
                                            LNMP = pf.XrayForm.LNMP,
                                            HealthFacility = pf.XrayForm.HealthFacility,
                                            HistOfMineWork = pf.XrayForm.HistOfMineWork,
                                            HistOfMineWorkOther = pf.XrayForm.HistOfMineWorkOther,
                                            History = pf.XrayForm.History,
                                            MOInCharge = pf.XrayForm.MOInCharge,
                                            PrevXRays = pf.XrayForm.PrevXRays,
                                            WardOp = pf.XrayForm.WardOp,
                                            XRayRequested = pf.XrayForm.XRayRequested,
                                            FormType = pf.XrayForm.FormType,
                                            DateTime = DateTime.Now,
                                            PatientID = pf.PatientID,
                                            PostID = pf.PostId,
                                        };
                                        var xrayUploadResponse = await CRACMethods.SubmitXrayForm(xrayReq, pf.Author);

                                        // A positive XrayID marks the X-ray part as uploaded and
                                        // saves it before the form is marked. If NotifyFailure
                                        // returns true the form loop stops. If it returns false,
                                        // xrayUploaded stays false, so the form is not marked and
                                        // stays pending.
                                        if (xrayUploadResponse != null && xrayUploadResponse.XrayID > 0)
                                        {
                                            xrayUploaded = true;
                                            pf.XrayForm.IsUploaded = true;
                                            Dal.PatientVisitForms.SaveChanges(pf);
                                        }
                                        else if (Notification.NotifyFailure(pf.PostId, pf.Id))
                                            break;
                                    }

                                    // The form counts as uploaded only once its X-ray part is
                                    // done, and only then are success tracked and notified.
                                    if (xrayUploaded)
                                    {
                                        pf.IsUploaded = true;
                                        Dal.PatientVisitForms.SaveChanges(pf);

                                        VSAppCenter.TrackEvent("Upload Form Success", new Dictionary<string, string>() { { "PostId", pf.PostId } });
                                        Notification.NotifySuccess(pf.PostId);
                                    }
                                }
                                else
                                {
                                    // A true result from NotifyFailure stops the remaining forms
                                    // of this pass. A false result only logs that the form has to
                                    // be queued again.
                                    if (Notification.NotifyFailure(pf.PostId, pf.Id))
                                        break;
                                    else
                                        VSAppCenter.TrackEvent("Upload Form ReQueue required", new Dictionary<string, string>() { { "PostId", pf.PostId } });
                                }
                            }

                            foreach (Attachment a in pendingFileUploads)
                            {
                                // Checked for each attachment, because a failure in the forms loop
                                // or in an earlier attachment has to stop this loop too.
                                if (Notification.hasFailure)
                                    break;

                                if (System.IO.File.Exists(a.source))
                                {
                                    // An attachment whose forms are not all uploaded is skipped
                                    // without counting as a failure. All returns true when nothing
                                    // matches, so an attachment with no forms for its PostId is
                                    // sent at once.
                                    var parentFormProcessed = Dal.PatientVisitForms.GetAllWithChildrenByPostId(a.PostId).All(pf => pf.IsUploaded);
                                    if (parentFormProcessed)
                                    {
                                        var attRequest = new RestAPI.CRACRequest.AttachmentRequest();
                                        attRequest.PostID = a.PostId;
                                        attRequest.source = a.source;
                                        attRequest.TotalAttachments = a.TotalAttachments;
                                        attRequest.AttachmentInstanceCount = a.AttachmentInstanceCount;
                                        attRequest.CaptureDateTimeUTC = a.CaptureDateTimeUTC;

                                        VSAppCenter.TrackEvent("AddToUploadQueue File", new Dictionary<string, string>() { { "PostId", a.PostId } });
                                        var uploadResponse = await CRACMethods.SubmitAttachment(attRequest, a.Author);
                                        // Success needs a response with Status "OK" and a
                                        // non-empty ResKey. Anything else goes through
                                        // NotifyFailure, as a failed form does.
                                        if (uploadResponse != null && uploadResponse.Status == "OK" && !string.IsNullOrEmpty(uploadResponse.ResKey))
                                        {
                                            a.IsUploaded = true;
                                            Dal.Attachments.SaveChanges(a);

                                            VSAppCenter.TrackEvent("Upload File Success", new Dictionary<string, string>() { { "PostId", a.PostId } });
                                            Notification.NotifySuccess(a.PostId);

                                            // Local files are removed only after the row has been
                                            // saved as uploaded.
                                            Bus.DeleteAttachmentFiles(a);
                                        }
                                        else
                                        {
                                            if (Notification.NotifyFailure(a.PostId, a.Id))
                                                break;
                                            else
                                                VSAppCenter.TrackEvent("Upload File ReQueue required", new Dictionary<string, string>() { { "PostId", a.PostId } });
                                        }
                                    }
                                }
                                else
                                {
                                    // A missing source file counts as a failed upload. The row stays
                                    // pending and is offered again on each pass until its last try.
                                    VSAppCenter.TrackEvent("File Does Not Exist", new Dictionary<string, string>() { { "PostId", a.PostId } });
                                    if (Notification.NotifyFailure(a.PostId, a.Id))
                                        break;
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // An exception inside a pass is logged and tracked but does not set
                        // hasFailure. The lists are then fetched again, and another pass follows
                        // after the wait.
                        System.Console.WriteLine(ex.ToString());
                        VSAppCenter.TrackError(ex, new Dictionary<string, string> { });
                    }

                    // Fetched in the same order as before the loop, with files first.
                    pendingFileUploads = await Bus.GetSortedPendingFileUploads();
                    pendingFormUploads = Dal.PatientVisitForms.GetAllPendingUploads();

                    if ((pendingFormUploads != null && pendingFormUploads.Count > 0) || (pendingFileUploads != null && pendingFileUploads.Count > 0))
                    {
                        // Waits failureWaitTimeMilliSeconds between passes, but only when work
                        // remains and no failure has been flagged. Thread.Sleep blocks this
                        // background thread for that time.
                        if (!Notification.hasFailure)
                            Thread.Sleep(Notification.failureWaitTimeMilliSeconds);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An exception outside the per-pass handler, for example while fetching the first
                // lists, is tracked, and the run still goes on to clean-up, lock release and stop.
                VSAppCenter.TrackError(ex, new Dictionary<string, string> { });
            }

            // Clean-up runs while the lock is still held, so an upload run waiting on the lock
            // does not start until clean-up finishes.
            Bus.CleanUpDB();
            Dal.uploadLock.Release();
            StopUploadService();
        }

        void StopUploadService()
        {
            // Stops this service with StopSelf and then calls StopUploadManagerService on Device.
            VSAppCenter.TrackEvent("Stop Upload Service", new Dictionary<string, string>());
            StopSelf();
            Device.StopUploadManagerService();
        }
    }
}
