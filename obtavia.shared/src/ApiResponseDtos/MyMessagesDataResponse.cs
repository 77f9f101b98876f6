/*
 * Single count of unread messages, zero on a new instance.
 */
namespace obtavia.shared.ApiResponseDtos
{
    public class MyMessagesDataResponse
    {
        public int MyMessageUnreadCount { get; set; }
    }
}
