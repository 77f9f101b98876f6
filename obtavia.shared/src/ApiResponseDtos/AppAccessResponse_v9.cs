/*
 * Current app-access wrapper: an array of AppDetail_v9 flag sets, and the only one of the three
 * wrappers not marked Obsolete.
 */
namespace obtavia.shared.ApiResponseDtos
{
    public class AppAccessResponse_v9
    {
        public AppAccessResponse_v9()
        {
            // Empty array on construction, so enumeration needs no null check unless a caller sets
            // null.
            AppAccess = new AppDetail_v9[] { };
        }

        public AppDetail_v9[] AppAccess { get; set; }
    }

    public class AppDetail_v9
    {
        public bool IsMyAccount { get; set; }
        public bool IsMyBenefits { get; set; }
        public bool IsMyClaims { get; set; }
        public bool IsMyRetirement { get; set; }
        public bool IsMyMessages { get; set; }
        public bool IsContactUs { get; set; }
        public bool IsMyWorkHistory { get; set; }
        public bool IsMyAccountBalances { get; set; }
        public bool IsPriceTransparency { get; set; }
    }
}
