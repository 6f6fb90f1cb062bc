using System;
using SOMEnterprise;
using SOMobileEnterprise.Models;

namespace JalteNia.ViewModels
{
    public class InitialOptionsPageViewModel : FormBaseViewModel
    {
        public string MeetingCode { get; set; }

        public void JoinMeeting()
        {
            if (!string.IsNullOrEmpty(MeetingCode))
            {
                Xamarin.Forms.Device.OpenUri(new Uri(new Uri(Security.SOEURL), "meeting/" + MeetingCode));
            }
        }
    }
}
