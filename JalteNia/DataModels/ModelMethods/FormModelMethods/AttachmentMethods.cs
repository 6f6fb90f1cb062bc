/*
 * Gives Attachment rows the inherited form model methods of BaseFormModelMethods and adds no
 * members of its own.
 */
using SQLite;
using SQLiteNetExtensions.Extensions;
using SOMEnterprise;
using JalteNia.DataModels.Models.FormModels;
using JalteNia.DataModels.ModelMethods;

namespace JalteNia.DataModels.ModelMethods.FormModelMethods
{
    public class AttachmentMethods : BaseFormModelMethods<Attachment>
    {
    }
}
