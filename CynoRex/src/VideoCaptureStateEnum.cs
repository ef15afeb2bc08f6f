/*
 * Started is 2 and Starting is 3, so numeric order does not follow the progression of states.
 */
namespace CynoRex
{
    public enum VideoCaptureStateEnum
    {
        VCS_Stopped = 1,
        VCS_Started,
        VCS_Starting,
        VCS_Stopping,
    }
}
