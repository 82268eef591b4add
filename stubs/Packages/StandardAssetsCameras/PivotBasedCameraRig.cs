// Stand-in for Unity Standard Assets' PivotBasedCameraRig (not its code): the camera rig base that
// AutoCamWithTargetGetter derives from. The game's rig only uses what AbstractTargetFollower
// gives (target, target rigidbody, the follow calls), so nothing is added here.
namespace UnityStandardAssets.Cameras
{
    public abstract class PivotBasedCameraRig : AbstractTargetFollower
    {
    }
}
