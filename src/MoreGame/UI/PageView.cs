/*
 * GotoPage shifts the content by whole view widths to show one page, at once or with a DOTween
 * move, and records currentPage.
 */
using DG.Tweening;
using UnityEngine;

namespace MoreGame.UI{
    /// <summary>
    /// 横向翻页: 第一个子节点是内容，每个内容子节点为一页，页宽为本视图宽度。
    /// </summary>
    public class PageView : MonoBehaviour{

        const float SCROLL_TIME = 0.3f;

        public int currentPage{ get; private set; }

        /// <summary>
        /// 最后一页的序号
        /// </summary>
        public int totalPage{
            get{
                // Index of the last page; no children still gives 0.
                return System.Math.Max(0,content.childCount - 1);
            }
        }

        RectTransform content{
            get{ return transform.GetChild(0) as RectTransform; }
        }

        /// <summary>
        /// 把内容滚动到第page页
        /// </summary>
        public void GotoPage(int page,bool animated){
            currentPage = page;
            var view = transform as RectTransform;
            // Example: view width 720 and page 2 give x = -1440; y stays as it is.
            var target = new Vector2(-page * view.rect.width,content.anchoredPosition.y);
            // Stops a running scroll so two moves do not fight over the position.
            content.DOKill();
            if(animated){
                content.DOAnchorPos(target,SCROLL_TIME);
            }else{
                content.anchoredPosition = target;
            }
        }
    }
}
