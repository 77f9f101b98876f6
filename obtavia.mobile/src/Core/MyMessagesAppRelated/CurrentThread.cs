/*
 * Implements ICurrentThread and adds no members or behavior of its own.
 */
namespace obtavia.mobile.Core.MyMessagesAppRelated;

public class CurrentThread : ICurrentThread
{
}
