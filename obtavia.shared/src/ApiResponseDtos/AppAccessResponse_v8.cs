/*
 * Wrapper holding an array of AppDetail_v8 flag sets, which match AppDetail_v7 with one more flag,
 * IsMyAccountBalances.
 */
using System;
namespace obtavia.shared.ApiResponseDtos
{
    [System.Obsolete("You should use AppAccessResponse_v9 instead.")]
    public class AppAccessResponse_v8
    {
        public AppAccessResponse_v8()
        {
            // A new wrapper holds an empty array, not null.
            AppAccess = new AppDetail_v8[] { };
        }

        public AppDetail_v8[] AppAccess { get; set; }
    }

    public class AppDetail_v8
    {
        public bool IsMyAccount { get; set; }
        public bool IsMyBenefits { get; set; }
        public bool IsMyClaims { get; set; }
        public bool IsMyRetirement { get; set; }
        public bool IsMyMessages { get; set; }
        public bool IsContactUs { get; set; }
        public bool IsMyWorkHistory { get; set; }
        /// <summary>
        /// False on a new instance, as are all the other flags.
        /// </summary>
        public bool IsMyAccountBalances { get; set; }
    }
}
