/*
 * Random pick from a list and a check that a cached file is usable.
 */
using System.Collections.Generic;
using System.IO;

namespace MoreGame{
    /// <summary>
    /// 更多游戏的通用工具
    /// </summary>
    public static class MoreGameUtils{

        static readonly System.Random random = new System.Random();

        /// <summary>
        /// 列表中随机一项，列表为空或null时返回默认值
        /// </summary>
        public static T GetRandom<T>(IList<T> list){
            if(list == null || list.Count == 0){
                return default(T);
            }
            // Next(Count) returns 0 to Count - 1, so every index can be chosen.
            return list[random.Next(list.Count)];
        }

        /// <summary>
        /// 缓存文件存在且不为空
        /// </summary>
        public static bool IsCacheValid(string path){
            // A zero-length file counts as no cache.
            return File.Exists(path) && new FileInfo(path).Length > 0;
        }
    }
}
