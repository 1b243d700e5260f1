using UnityEngine;

namespace TORVILOR
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The object's path from its root, e.g. "Canvas/Panel/Icon".
        /// </summary>
        public static string GetHierarchyPath(this GameObject go)
        {
            string path = go.name;
            for (Transform parent = go.transform.parent; parent != null; parent = parent.parent)
                path = parent.name + "/" + path;
            return path;
        }
    }
}
