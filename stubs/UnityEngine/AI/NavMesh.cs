// Stand-in for the Unity engine: NavMesh paths over the walkable area (the tops of the colliders tagged "Ground").
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];

        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

        public Vector3[] corners
        {
            get { return (Vector3[])m_Corners.Clone(); }
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>How far below and above a ground top a point still stands on it.</summary>
        const float Below = 1f, Above = 3f;

        /// <summary>A straight path [from, to] (complete) when both ends stand over the ground, else [from] (partial).</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            if (OverGround(sourcePosition) && OverGround(targetPosition))
            {
                path.m_Corners = new[] { sourcePosition, targetPosition };
                path.status = NavMeshPathStatus.PathComplete;
            }
            else
            {
                path.m_Corners = new[] { sourcePosition };
                path.status = NavMeshPathStatus.PathPartial;
            }
            return true;
        }

        static bool OverGround(Vector3 p)
        {
            foreach (Collider c in Physics.LiveColliders())
            {
                if (!c.CompareTag("Ground"))
                {
                    continue;
                }
                Physics.Shape s = c.WorldShape();
                Vector3 lo = s.min, hi = s.max;
                if (p.x >= lo.x && p.x <= hi.x && p.z >= lo.z && p.z <= hi.z && p.y >= hi.y - Below && p.y <= hi.y + Above)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
