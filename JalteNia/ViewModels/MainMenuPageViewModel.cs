using SOMobileEnterprise.Models;

namespace JalteNia.ViewModels
{
    public class MainMenuPageViewModel : FormBaseViewModel
    {
    }
}
