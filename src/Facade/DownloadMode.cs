/*
 * Download modes: 1 covers full and change packets, 2 covers change packets alone.
 */
namespace Tekla.DataSharing.Facade
{
    public enum DownloadMode
    {
        NotDefined = 0,
        FullAndChangePackets,
        ChangePackets,
    }
}
