/*
 * Account profile for the mobile app: name, address, email, birth date, gender and four
 * notification preference flags.
 */
namespace obtavia.shared.ApiResponseDtos
{
    public class MyAccountMobileResponse_v1
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string SSN { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string CurrentEmailAddress { get; set; }
        /// <summary>
        /// Held as text, so no date parsing or validation happens in this type.
        /// </summary>
        public string BirthDate { get; set; }
        /// <summary>
        /// Nullable, so an unset value stays distinct from false.
        /// </summary>
        public bool? Gender { get; set; }
        public bool DocumentAvailabilityNotificationEmail { get; set; }
        public bool DocumentAvailabilityNotificationMobile { get; set; }
        public bool MessagesNotificationMobile { get; set; }
        public bool MessagesNotificationEmail { get; set; }
    }
}
