/*
 * Binds the shared form queries to XrayForm rows without adding any of its own.
 */
using SOMEnterprise;
using JalteNia.DataModels.Models.FormModels;
using SQLiteNetExtensions.Extensions;

namespace JalteNia.DataModels.ModelMethods.FormModelMethods
{
    public class XrayFormMethods : BaseFormModelMethods<XrayForm>
    {
    }
}
