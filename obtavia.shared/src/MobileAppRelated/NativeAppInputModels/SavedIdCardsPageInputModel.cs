/*
 * Empty marker type that MobileUrlRegistry maps to the native saved-id-cards URL.
 */
namespace obtavia.shared.MobileAppRelated.NativeAppInputModels
{
    public class SavedIdCardsPageInputModel
    {
    }
}
