using _Microsoft.Android.Resource.Designer;

namespace obtavia.mobile;

public class Resource : ResourceConstant
{
}
