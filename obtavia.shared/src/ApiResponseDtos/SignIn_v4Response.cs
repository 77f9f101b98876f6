/*
 * Sign-in reply holding the server-side user account id as a Guid.
 */
using System;

namespace obtavia.shared.ApiResponseDtos
{
    public class SignIn_v4Response
    {
        public Guid ServerUserAccountId { get; set; }
    }
}
