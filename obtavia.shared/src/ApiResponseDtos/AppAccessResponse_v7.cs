/*
 * Response shape for app-access flags: a wrapper holding an array of boolean switch sets, one flag
 * per app area.
 */
namespace obtavia.shared.ApiResponseDtos
{
    [System.Obsolete("You should use AppAccessResponse_v8 instead.")]
    public class AppAccessResponse_v7
    {
        public AppAccessResponse_v7()
        {
            // Starts empty rather than null. Only the wrapper is marked Obsolete, so AppDetail_v7
            // compiles without a warning.
            AppAccess = new AppDetail_v7[] { };
        }

        public AppDetail_v7[] AppAccess { get; set; }
    }

    public class AppDetail_v7
    {
        public bool IsMyAccount { get; set; }
        public bool IsMyBenefits { get; set; }
        public bool IsMyClaims { get; set; }
        public bool IsMyRetirement { get; set; }
        public bool IsMyMessages { get; set; }
        public bool IsContactUs { get; set; }
        public bool IsMyWorkHistory { get; set; }
    }
}
