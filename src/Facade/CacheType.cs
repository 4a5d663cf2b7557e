/*
 * Cache choices; 0 means not defined, and NotUsed is 3.
 */
namespace Tekla.DataSharing.Facade
{
    public enum CacheType
    {
        NotDefined = 0,
        LocalFolder,
        CacheService,
        NotUsed,
    }
}
