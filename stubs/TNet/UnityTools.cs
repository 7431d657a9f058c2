// Stand-in for the TNet networking library: UnityTools.Instantiate, used inside creation calls.
using UnityEngine;

namespace TNet
{
    public static class UnityTools
    {
        public static GameObject Instantiate(GameObject go)
        {
            if (go == null) return null;
            return Object.Instantiate(go);
        }
    }
}
