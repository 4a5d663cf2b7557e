/*
 * Data version event kinds: 0 is unset, 1 is version added, 2 is full packet added.
 */
namespace Tekla.DataSharing.Facade
{
    public enum DataVersionEventType
    {
        NotDefined = 0,
        DataVersionAdded,
        FullDataPacketAdded
    }
}
