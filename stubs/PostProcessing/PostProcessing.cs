// Stand-in for UnityEngine.Rendering.PostProcessing (Post Processing Stack v2): the layer and volume are switched on and off.
namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessLayer : Behaviour
    {
    }

    public class PostProcessVolume : Behaviour
    {
    }
}
