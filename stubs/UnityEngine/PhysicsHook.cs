// Stand-in for the Unity engine: hook from the frame loop into the physics step (the world lives in other files).
namespace UnityEngine
{
    public static partial class Physics
    {
        static partial void StepWorld(float dt);
        static partial void ResetWorld();

        internal static void Step(float dt) { StepWorld(dt); }

        // Engine.Reset: drops any state the physics world keeps.
        internal static void Reset() { ResetWorld(); }
    }
}
