using SQLiteNetExtensions.Attributes;

namespace JalteNia.DataModels.Models.FormModels
{
    /// <summary>
    /// Shared by every form: upload state, author and attachment counts. With the All cascade on
    /// Author, writing a form with children also writes its User row.
    /// </summary>
    public class BaseFormModelProperties : BaseModelProperties
    {
        // ========== App metadata. This is required to upload models. ========== //
        public bool IsUploaded { get; set; }   //indicates if the form is uploaded. Required only for BaseFormModel

        public string PostId { get; set; }   // Ignore this , auto added for Post

        // ========== Author Fields ========== //

        [ForeignKey(typeof(User))]
        public int UserId { get; set; }

        /*We want to CASCADE (update, save and Delete) - we can use SQLiteNetExtensions.Attributes for that
         * Check out http://bitstadium.github.io/SQLite-net/Cascade.html for more details
        */
        [ManyToOne(CascadeOperations = CascadeOperation.All)]
        public User Author { get; set; }   //Author is the author of this form , it is not the patient

        // ========== Attachment Settings ========== //
        public int TotalAttachments { get; set; }
        public int AttachmentInstanceCount { get; set; } // this is required to take many to one. Check Post in app for details

    }
}
