using UnityEngine;

/// <summary>
/// 游戏常用静态工具: 随机数、坐标转换、按名字查找子节点、透明度
/// </summary>
public static class GameUtils
{
    private static readonly System.Random s_random = new System.Random();

    /// <summary>
    /// 0 到 1 之间的随机数
    /// </summary>
    public static float Random0_1()
    {
        return (float)s_random.NextDouble();
    }

    /// <summary>
    /// 世界坐标转换为 go 父节点空间的本地坐标; keepZ 时保留 go 当前的本地 z
    /// </summary>
    public static Vector3 World2Location(GameObject go, Vector3 world, bool keepZ = true)
    {
        Transform parent = go.transform.parent;
        Vector3 local = parent != null ? parent.InverseTransformPoint(world) : world;
        if (keepZ)
        {
            local.z = go.transform.localPosition.z;
        }
        return local;
    }

    /// <summary>
    /// 在 root 的所有子孙节点中按名字查找
    /// </summary>
    public static GameObject FindGameObjectByName(GameObject root, string name)
    {
        return WJUtils.FindGameObjectByNameInAllChildren(root, name);
    }

    /// <summary>
    /// 取 root 下名为 childName 的子孙节点上的组件，找不到返回 null
    /// </summary>
    public static T GetComponent<T>(GameObject root, string childName) where T : Component
    {
        GameObject child = FindGameObjectByName(root, childName);
        if (child == null)
        {
            return null;
        }
        return child.GetComponent<T>();
    }

    /// <summary>
    /// 设置 go 上 UIWidget 的透明度
    /// </summary>
    public static void SetAlpha(GameObject go, float alpha)
    {
        go.GetComponent<UIWidget>().alpha = alpha;
    }

    /// <summary>
    /// 两个向量按分量相乘
    /// </summary>
    public static Vector3 VectorMulVector1st(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }
}
