/*
 * Manages the photo and video attachments of the current patient visit form. The constructor loads
 * the last active form from Dal, or creates and saves an empty one, and mirrors its stored
 * Attachment records into the bindable Attachments list as AttachmentStream items. Each capture or
 * gallery command follows the same path: keep the MediaFile's path, move the file into the
 * documents folder, build an Attachment with a thumbnail, add it to the form, encrypt source and
 * thumbnail, save the form, then append a display item. The action sheet command deletes or copies
 * an item, and EvaluateCameraButtonsToShow keeps the camera bar and instruction flags in step with
 * the list count.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using SOMEnterprise;
using Xamarin.Forms;
using SOMobileEnterprise.Models;
using JalteNia.Localization;
using static JalteNia.RestAPI.CRACResponse;
using Plugin.Media.Abstractions;
using JalteNia.DataModels.Models.FormModels;
using JalteNia.Views;
using System.Collections.Generic;

namespace JalteNia.ViewModels.Forms
{
    public class PatientVisitFormViewModel : FormBaseViewModel
    {

        /// <summary>
        /// Display-side copy of an Attachment for the list. id links back to the stored record that
        /// delete looks up, source is the file path passed to the copy actions, and thumbnail is
        /// already an ImageSource built from the stored thumbnail file.
        /// </summary>
        public class AttachmentStream
        {
            public int id { get; set; }
            public string title { get; set; }
            public string source { get; set; }

            public ImageSource thumbnail { get; set; }

            public bool isVideo { get; set; }
        }



        public ICommand PrevPageCommand
        {
            get
            {
                return new DelegateCommand(PrevPage);
            }
        }
        public void PrevPage(object p)
        {
            // Non-patients step back one page; for patients the root is replaced with a new
            // MainPage and the login page is requested.
            if (IsNotPatient == true)
            {
                PreviousPage(null);
            }
            else
            {
                Application.Current.MainPage = new MainPage();
                NextDetailPage("JalteNia.Views.LoginPage");
            }
        }

        public bool IsNotPatient
        {
            // For site form entry - Back button label will be different (not the text "Logout"
            get
            {
                return (!SOMEnterprise.Security.CurrentUserIsPatient);
            }
        }

        private bool _showCameraBar;
        public bool ShowCameraBar
        {
            get
            {
                return _showCameraBar;
            }
            set
            {
                _showCameraBar = value;
                RaisePropertyChangedEvent("ShowCameraBar");
            }
        }

        private bool _showCameraInstructions;
        public bool ShowCameraInstructions
        {
            get
            {
                return _showCameraInstructions;
            }
            set
            {
                _showCameraInstructions = value;
                RaisePropertyChangedEvent("ShowCameraInstructions");
            }
        }

        private ObservableCollection<AttachmentStream> _Attachments;
        public ObservableCollection<AttachmentStream> Attachments
        {
            get
            {
                // The list is created lazily so the constructor and commands can Add without a
                // null check. Every read also re-evaluates the camera flags, using the count from
                // before any Add that follows the read.
                if (_Attachments == null)
                {
                    _Attachments = new ObservableCollection<AttachmentStream>();
                }
                EvaluateCameraButtonsToShow();
                return _Attachments;
            }
            set
            {
                _Attachments = value;
                EvaluateCameraButtonsToShow();
                RaisePropertyChangedEvent("Attachments");
            }
        }
        /// <summary>
        /// The form being edited, loaded or created once in the constructor; every command adds to
        /// or removes from its Attachments and saves it through Dal.
        /// </summary>
        private PatientVisitForm pForm;


        private void EvaluateCameraButtonsToShow()
        {
            // Reads the backing field directly, so _Attachments must already be set. With 0 items
            // the bar is hidden and the instructions shown; with 2 items the bar shows and the
            // instructions hide.
            ShowCameraBar = (_Attachments.Count > 0);
            ShowCameraInstructions = !ShowCameraBar;
        }


        public ICommand ShowItemActionsCommand
        {
            get
            {
                return new DelegateCommand(ItemActions);
            }
        }

        private async void ItemActions(object item)
        {
            string copy = AppResources.CopyToGalleryButtonText;
            string delete = AppResources.DeleteItemButtonText;
            string cancel = AppResources.Cancel;
            string yes = AppResources.Yes;
            string no = AppResources.No;
            string confirm = AppResources.ConfirmTitle;
            string actionPhrase = AppResources.ItemActionSheetQuestion;
            string confirmDelete = AppResources.ConfirmItemDeleteQuestion;


            AttachmentStream aItem = (item as AttachmentStream);
            // The returned string is the text of the chosen button, so it is compared against the
            // same localized strings; Cancel, or dismissing the sheet, matches neither branch and
            // nothing changes.
            string action = await Application.Current.MainPage.DisplayActionSheet(actionPhrase, cancel, null, delete, copy);

            if (action == delete)
            {

                bool answer = await Application.Current.MainPage.DisplayAlert(confirm, confirmDelete, yes, no);
                if (answer == true)
                {
                    // Deletion runs in this order: fetch the stored record to delete its files,
                    // remove the matching entry from the form and save the form, delete the record
                    // by id, then drop the display item.
                    Attachment a = Dal.Attachments.GetById(aItem.id);

                    Bus.DeleteAttachmentFiles(a);

                    // The form's list is searched by id rather than by reference, since the
                    // display item is a separate AttachmentStream object.
                    Attachment formAttachment = pForm.Attachments.Where(x => x.Id == aItem.id).FirstOrDefault();
                    if (formAttachment != null)
                    {
                        pForm.Attachments.Remove(formAttachment);
                        Dal.PatientVisitForms.SaveChanges(pForm);
                    }
                    Dal.Attachments.DeleteById(aItem.id);
                    Attachments.Remove(aItem);
                    // Called explicitly because the Attachments read above evaluated the flags
                    // before Remove; for example, removing the last item only hides the bar here.
                    EvaluateCameraButtonsToShow();
                }
            }
            else if (action == copy)
            {
                // Videos and pictures are copied to different device folders, chosen by the item's
                // isVideo flag.
                if (aItem.isVideo == true)
                {
                    SOMEnterprise.Device.CopyToVideosPath(aItem.source);
                }
                else
                {
                    SOMEnterprise.Device.CopyToPicturesPath(aItem.source);
                }
            }
        }



        public PatientVisitFormViewModel() : base()
        {

            ShowActivityIndicator = true;
            // Reuses the last active form if there is one; a fresh form is saved straight away so
            // it is stored before any attachment is added to it.
            pForm = Dal.PatientVisitForms.GetLastActive();
            if (pForm == null)
            {
                pForm = new PatientVisitForm();
                Dal.PatientVisitForms.SaveChanges(pForm);
            }
            else
            { // start off with the existing Attachment List stored in the Form, if any - (loaded in XamlModal as needed) and needed in EvaluateCameraButtonsToShow
                if (pForm.Attachments != null && pForm.Attachments.Count > 0)
                {
                    // Each stored Attachment becomes a display item; its thumbnail file is
                    // decrypted into an ImageSource here, while the full source file stays as
                    // stored.
                    foreach (Attachment a in pForm.Attachments)
                    {
                        Attachments.Add(new AttachmentStream {
                            id = a.Id,
                            isVideo = a.isVideo,
                            title = a.title,
                            source = a.source,
                            thumbnail = Security.Encryption.DecryptFileAsImageSource(a.thumbnail)
                        });
                    }
                }
            }

            ShowActivityIndicator = false; // Now view has been loaded, we can dismiss the act ind


        }

        public ICommand TakePictureCommand
        {
            get
            {
                return new DelegateCommand(TakePicture);
            }
        }

        // Get the file creation date (UTC), or 1/1/0001 if the file does not exist
        private DateTime GetFileDateTime(string filePath)
        {
            // The fallback is 1 January 0001 at 01:01:01, not midnight, and it is returned
            // unchanged when the path does not exist.
            DateTime d = new DateTime(1, 1, 1, 1, 1, 1);
            if (File.Exists(filePath) == true)
            {
                var info = new FileInfo(filePath);
                d = info.CreationTimeUtc;
            }
            return d; // default if file does not exist.
        }
        private async void TakePicture()
        {
            ShowActivityIndicator = true;

            // A null MediaFile skips all file work; only the activity indicator is reset.
            MediaFile file = await SOMEnterprise.Camera.TakePicture();

            if (file != null)
            {
                DateTime CaptureDateTimeUTC = GetFileDateTime(file.Path); // get creation date before copying the file...
                // The path is kept in a local first because the MediaFile is disposed and nulled
                // next.
                string oldSourceFilePath = file.Path;

                // just a precaution on very tight memory states.
                file.Dispose();
                file = null;

                // move the file from wherever it is into the app data directory. (it's already a temp location)
                string newSourceFilePath = Bus.GetNewFilePath(oldSourceFilePath, SOMEnterprise.Device.GetDocumentsPath(), "", "");
                // File.Move relocates rather than copies, so the original path no longer holds the
                // file; it throws if the destination already exists, so the new path must be
                // unused.
                File.Move(oldSourceFilePath, newSourceFilePath);

                // The title is the file name part of newSourceFilePath. Camera pictures are
                // flagged compressed and not from the gallery, and the thumbnail is generated from
                // the unencrypted file before the encryption below.
                Attachment att = new Attachment
                {
                    title = (new FileInfo(newSourceFilePath)).Name,
                    source = newSourceFilePath,
                    thumbnail = await SOMEnterprise.Device.GetImageThumbnail(newSourceFilePath),
                    isVideo = false,
                    isCompressed = true,
                    isFromGallery = false,
                    CaptureDateTimeUTC = CaptureDateTimeUTC
                };

                // The attachment joins the form's list before encryption, but the form is saved
                // only after both files are encrypted.
                pForm.Attachments.Add(att);

                // Encrypt the new file
                SOMEnterprise.Security.Encryption.EncryptFile(att.source);
                SOMEnterprise.Security.Encryption.EncryptFile(att.thumbnail);


                Dal.PatientVisitForms.SaveChanges(pForm);
                // The display item is built after SaveChanges, so its id is whatever att.Id holds
                // after the save; delete later looks the record up by that id.
                Attachments.Add(new AttachmentStream {
                    id = att.Id,
                    isVideo = att.isVideo,
                    title = att.title,
                    source = att.source,
                    thumbnail = Security.Encryption.DecryptFileAsImageSource(att.thumbnail)
                });

                // Needed because the Attachments getter evaluated the flags before Add; for
                // example, the first picture is what turns the camera bar on.
                EvaluateCameraButtonsToShow();
            }
            ShowActivityIndicator = false;
        }

        public ICommand TakeVideoCommand
        {
            get
            {
                return new DelegateCommand(TakeVideo);
            }
        }

        /// <summary>
        /// Same steps as TakePicture, but through the video capture and video thumbnail calls.
        /// </summary>
        private async void TakeVideo()
        {
            ShowActivityIndicator = true;
            MediaFile file = await SOMEnterprise.Camera.TakeVideo();

            if (file != null)
            {
                DateTime CaptureDateTimeUTC = GetFileDateTime(file.Path); // get creation date before copying the file...
                string oldSourceFilePath = file.Path;

                // just a precaution on very tight memory states.
                file.Dispose();
                file = null;

                // move the file from wherever it is into the app data directory. (it's already a temp location)
                string newSourceFilePath = Bus.GetNewFilePath(oldSourceFilePath, SOMEnterprise.Device.GetDocumentsPath(), "", "");
                File.Move(oldSourceFilePath, newSourceFilePath);

                // Camera videos are flagged compressed only when running on iOS; on other
                // platforms the flag is false.
                Attachment att = new Attachment
                {
                    title = (new FileInfo(newSourceFilePath)).Name,
                    source = newSourceFilePath,
                    thumbnail = await SOMEnterprise.Device.GetVideoThumbnail(newSourceFilePath),
                    isVideo = true,
                    isCompressed = Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS ? true : false,
                    isFromGallery = false,
                    CaptureDateTimeUTC = CaptureDateTimeUTC
                };
                pForm.Attachments.Add(att);

                // Encrypt the new file
                SOMEnterprise.Security.Encryption.EncryptFile(att.source);
                SOMEnterprise.Security.Encryption.EncryptFile(att.thumbnail);


                Dal.PatientVisitForms.SaveChanges(pForm);
                Attachments.Add(new AttachmentStream {
                    id = att.Id,
                    isVideo = att.isVideo,
                    title = att.title,
                    source = att.source,
                    thumbnail = Security.Encryption.DecryptFileAsImageSource(att.thumbnail)
                });

                EvaluateCameraButtonsToShow();
            }
            ShowActivityIndicator = false;
        }

        public ICommand SelectPictureCommand
        {
            get
            {
                return new DelegateCommand(SelectPicture);
            }
        }

        private async void SelectPicture()
        {
            ShowActivityIndicator = true;
            MediaFile file = await SOMEnterprise.Camera.SelectPicture();

            if (file != null)
            {
                DateTime CaptureDateTimeUTC = GetFileDateTime(file.Path); // get creation date before copying the file...
                string oldSourceFilePath = file.Path;

                // just a precaution on very tight memory states.
                file.Dispose();
                file = null;

                // move the file from wherever it is into the app data directory. (it's already a temp location)
                string newSourceFilePath = Bus.GetNewFilePath(oldSourceFilePath, SOMEnterprise.Device.GetDocumentsPath(), "", "");
                File.Move(oldSourceFilePath, newSourceFilePath);

                // Gallery pictures are flagged uncompressed and from the gallery. Apart from these
                // flags and the thumbnail being encrypted before the source, the steps match
                // TakePicture.
                Attachment att = new Attachment
                {
                    title = (new FileInfo(newSourceFilePath)).Name,
                    source = newSourceFilePath,
                    thumbnail = await SOMEnterprise.Device.GetImageThumbnail(newSourceFilePath),
                    isVideo = false,
                    isCompressed = false,
                    isFromGallery = true,
                    CaptureDateTimeUTC = CaptureDateTimeUTC
                };
                pForm.Attachments.Add(att);

                // Encrypt the new file
                SOMEnterprise.Security.Encryption.EncryptFile(att.thumbnail);
                SOMEnterprise.Security.Encryption.EncryptFile(att.source);


                Dal.PatientVisitForms.SaveChanges(pForm);
                Attachments.Add(new AttachmentStream {
                    id = att.Id,
                    isVideo = att.isVideo,
                    title = att.title,
                    source = att.source,
                    thumbnail = Security.Encryption.DecryptFileAsImageSource(att.thumbnail)
                });

                EvaluateCameraButtonsToShow();
            }
            ShowActivityIndicator = false;
        }

        public ICommand SelectVideoCommand
        {
            get
            {
                return new DelegateCommand(SelectVideo);
            }
        }

        private async void SelectVideo()
        {
            ShowActivityIndicator = true;
            MediaFile file = await SOMEnterprise.Camera.SelectVideo();

            if (file != null)
            {
                DateTime CaptureDateTimeUTC = GetFileDateTime(file.Path); // get creation date before copying the file...
                string oldSourceFilePath = file.Path;

                // just a precaution on very tight memory states.
                file.Dispose();
                file = null;

                // move the file from wherever it is into the app data directory. (it's already a temp location)
                string newSourceFilePath = Bus.GetNewFilePath(oldSourceFilePath, SOMEnterprise.Device.GetDocumentsPath(), "", "");
                File.Move(oldSourceFilePath, newSourceFilePath);

                // Gallery videos are flagged uncompressed and from the gallery, and they use the
                // video thumbnail as TakeVideo does.
                Attachment att = new Attachment
                {
                    title = (new FileInfo(newSourceFilePath)).Name,
                    source = newSourceFilePath,
                    thumbnail = await SOMEnterprise.Device.GetVideoThumbnail(newSourceFilePath),
                    isVideo = true,
                    isCompressed = false,
                    isFromGallery = true,
                    CaptureDateTimeUTC = CaptureDateTimeUTC
                };
                pForm.Attachments.Add(att);
                // Encrypt the new file
                SOMEnterprise.Security.Encryption.EncryptFile(att.thumbnail);
                SOMEnterprise.Security.Encryption.EncryptFile(att.source);

                Dal.PatientVisitForms.SaveChanges(pForm);


                Attachments.Add(new AttachmentStream {
                    id = att.Id,
                    isVideo = att.isVideo,
                    title = att.title,
                    source = att.source,
                    thumbnail = Security.Encryption.DecryptFileAsImageSource(att.thumbnail)
                });

                EvaluateCameraButtonsToShow();
            }
            ShowActivityIndicator = false;
        }
    }
}
