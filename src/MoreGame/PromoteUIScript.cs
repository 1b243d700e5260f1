/*
 * Shows a full-screen "more games" promotion panel and keeps its inner panel inside the device
 * safe area. OpenP1 places a stretched entry button; when the promotion data passes IsDataValid,
 * the filtered banner and table lists it stores are what OpenP2 later turns into a paging banner
 * strip and a vertical list. Opening fades in the background and slides the panel up; Close
 * reverses that, runs the stored close callback and unloads unused assets. Every frame Update
 * re-checks the safe area and advances the banner page every three seconds.
 */
using DG.Tweening;
using MoreGame.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MoreGame
{
    public class PromoteUIScript : MonoBehaviour
    {
        /// <summary>
        /// Created lazily from the prefab by the MoreGameButton getter; null until first read.
        /// </summary>
        private MoreGameButtonScript mMoreGameButton;
        public RectTransform P2, Mask, SafeArea;
        public RectTransform root, bannerRoot, tableRoot, bannerView, bgPanel;
        public Button close;
        public AudioClip closeSound;
        private RectTransform Panel;
        /// <summary>
        /// Set by CreateBanner and reused by CreateTable as the vertical offset of the list.
        /// </summary>
        private float bannerHeight;
        private PageView mPageView;
        private bool isChinese;
        private MoreGameButtonScript mMoreGameButtonPrefab;
        /// <summary>
        /// Kept across opens; OnClickMoreGame only replaces it with a non-null callback.
        /// </summary>
        private Action mOnClickClose;
        private float bannerTimer = 0;
        /// <summary>
        /// Filtered lists written by IsDataValid and read by CreateBanner and CreateTable.
        /// </summary>
        private List<DisplayModel> _banners, _tables;

        public MoreGameButtonScript MoreGameButton
        {
            get
            {
                // The first read instantiates the prefab and leaves it inactive, so callers see an
                // inactive button until OpenP1 shows it.
                if (mMoreGameButton == null)
                {
                    mMoreGameButton = Instantiate(mMoreGameButtonPrefab).GetComponent<MoreGameButtonScript>();
                    mMoreGameButton.gameObject.SetActive(false);
                }
                return mMoreGameButton;
            }
        }

        public MoreGameButtonScript MoreGameButtonPrefab
        {
            get
            {
                return mMoreGameButtonPrefab;
            }
        }

        private Func<List<DisplayModel>> getBanners
        {
            get
            {
                // Read through PromoteManager on every call, so IsDataValid always asks the
                // manager for current data.
                return PromoteManager.Instance.GetBanners;
            }
        }

        private Func<List<DisplayModel>> getTables
        {
            get
            {
                return PromoteManager.Instance.GetTables;
            }
        }

        private void Awake()
        {
            mMoreGameButtonPrefab = Resources.Load<GameObject>("MoreGameButton").GetComponent<MoreGameButtonScript>();
            CanvasScaler scaler = GetComponent<CanvasScaler>();
            // Landscape screens match width (0) and portrait screens match height (1), so the
            // shorter side drives the UI scale.
            scaler.matchWidthOrHeight = Screen.width > Screen.height ? 0 : 1;
            bgPanel.gameObject.SetActive(false);
            close.onClick.RemoveAllListeners();
            close.onClick.AddListener(() =>
            {
                StartCoroutine(Close());
            });
            Mask.gameObject.SetActive(false);
            // The safe-area target is this object's second child; ApplySafeArea writes its
            // anchors.
            Panel = transform.GetChild(1) as RectTransform;
            if (Panel == null)
            {
                Debug.LogError("Cannot apply safe area - no RectTransform found on " + name);
                Destroy(gameObject);
            }
            // Applies the safe area at once rather than waiting for the first Update.
            Refresh();
        }

        public void OnClickMoreGame(Action onClickClose)
        {
            // OpenP2 builds from the lists stored by the last IsDataValid call.
            StartCoroutine(OpenP2());
            if (onClickClose != null)
            {
                mOnClickClose = onClickClose;
            }
        }

        public enum SimDevice
        {
            None,
            iPhoneX,
            iPhoneXsMax
        }

        /// <summary>
        /// Only read in the editor by GetSafeArea; None uses the real Screen.safeArea.
        /// </summary>
        public static SimDevice Sim = SimDevice.iPhoneX;

        /// <summary>
        /// Fractions of screen width and height, index 0 for portrait and 1 for landscape;
        /// GetSafeArea multiplies them by the screen size.
        /// </summary>
        private Rect[] NSA_iPhoneX = new Rect[] {
            new Rect(0.0f, 0.04187192f, 1f, 0.9039409f), // Portrait
            new Rect(0.054187194f, 0.056f, 0.89162564f, 0.944f) // Landscape
        };

        private Rect[] NSA_iPhoneXsMax = new Rect[] {
            new Rect(0.0f, 0.03794643f, 1f, 0.9129464f), // Portrait
            new Rect(0.04910714f, 0.050724637f, 0.90178573f, 0.9492754f) // Landscape
        };

        /// <summary>
        /// Starts as an empty rect so the first Refresh always differs and applies the safe area.
        /// </summary>
        private Rect LastSafeArea = new Rect(0, 0, 0, 0);

        [SerializeField] bool ConformX = true;  // The application conforms to the iPhone X notch by adjusting margins in it's Canvas
        [SerializeField] bool ConformY = true;  // The application conforms to the iPhone X bottom bar by adjusting margins in it's Canvas

        public void OpenP1(bool isChinese, Func<DisplayModel> getTexAction, Func<List<DisplayModel>> getBanners, Func<List<DisplayModel>> getTables)
        {
            // A button that is already active means the entry point is showing, so a repeated call
            // changes nothing.
            if (MoreGameButton.gameObject.activeSelf)
            {
                return;
            }

            this.isChinese = isChinese;
            MoreGameButton.Show();
            MoreGameButton.transform.SetParent(P2.parent);
            MoreGameButton.transform.localScale = Vector3.one;
            RectTransform p = MoreGameButton.transform as RectTransform;
            // Zero offsets with anchors 0 to 1 stretch the button over the whole of P2's parent.
            p.anchorMax = Vector2.one;
            p.anchorMin = Vector2.zero;
            p.offsetMax = Vector2.zero;
            p.offsetMin = Vector2.zero;
            MoreGameButton.gameObject.SetActive(true);
            // The button's own click already opens the panel or DefaultURL; here it only hides.
            MoreGameButton.OnClick = () =>
            {
                if (IsDataValid())
                {
                    MoreGameButton.gameObject.SetActive(false);
                }
            };
            P2.gameObject.SetActive(false);
            bgPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Refreshes the stored lists, dropping banners without a banner texture and tables without
        /// an icon. It is true only when both lists are non-null and at least one entry of each
        /// remains.
        /// </summary>
        public bool IsDataValid()
        {
            _banners = getBanners();
            _tables = getTables();
            if (_banners != null && _tables != null)
            {
                _banners = _banners.Where(t => t.banner != null).ToList();
                _tables = _tables.Where(t => t.icon != null).ToList();
                if (_banners.Count > 0 && _tables.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        private IEnumerator OpenP2()
        {
            // Mask stays active while the background and panel animate and is turned off before
            // content is built.
            Mask.gameObject.SetActive(true);
            P2.gameObject.SetActive(false);
            bgPanel.gameObject.SetActive(true);
            yield return bgPanel.GetComponent<Graphic>().DOFade(1f, 0.4f).WaitForCompletion();
            // Starts 2000 units below its rest position and eases up to zero over half a second.
            P2.anchoredPosition = Vector2.down * 2000;
            P2.gameObject.SetActive(true);
            yield return P2.DOAnchorPos(Vector2.zero, 0.5f).SetEase(Ease.OutCubic).WaitForCompletion();
            Mask.gameObject.SetActive(false);
            CreateBanner();
            CreateTable();
            // The scroll content height is the banner height plus the list height, e.g. 400 + 500
            // = 900.
            root.sizeDelta = new Vector2(root.sizeDelta.x, bannerRoot.sizeDelta.y + tableRoot.sizeDelta.y);
            yield return null;
        }

        public void OpenInterstitial()
        {
            InterstitialUIScript.Create(PromoteManager.Instance.GetInterstitialInfo, null, Mask, SafeArea, isChinese);
        }

        void CreateBanner()
        {
            GameObject bannerItem = Resources.Load<GameObject>("BannerItem");
            if (_banners != null)
            {
                float width = P2.rect.width;
                // Fixed 2.7:1 aspect, e.g. a 1080-wide panel gives banners 400 high; three banners
                // make the strip 3240 wide.
                bannerHeight = width / 2.7f;
                bannerRoot.sizeDelta = new Vector2(width * _banners.Count, bannerHeight);
                bannerView.sizeDelta = new Vector2(bannerView.sizeDelta.x, bannerHeight);
                mPageView = bannerView.GetComponent<PageView>();
                // Old cells are removed before rebuilding, so reopening does not duplicate items.
                for (int i = 0; i < bannerRoot.childCount; i++)
                {
                    Destroy(bannerRoot.GetChild(i).gameObject);
                }
                for (int i = 0; i < _banners.Count; i++)
                {
                    DisplayModel dm = _banners[i];
                    GameObject cell = Instantiate(bannerItem);
                    cell.transform.SetParent(bannerRoot);
                    cell.transform.localScale = Vector3.one;
                    // Index passed on is 1-based.
                    cell.GetComponent<BannerItemScript>().Setup(dm, i + 1);
                    cell.GetComponent<RectTransform>().sizeDelta = new Vector2(width, bannerHeight);
                    // Cells sit side by side, each offset by one panel width.
                    cell.GetComponent<RectTransform>().anchoredPosition = Vector2.right * i * width;
                }
            }
        }

        private void Update()
        {
            Refresh();
            if (bannerTimer > 3)
            {
                bannerTimer = 0;
                if (mPageView)
                {
                    // Wraps with modulo totalPage + 1: with totalPage 3, page 2 goes to 3 and page
                    // 3 goes to 0.
                    var toPage = (mPageView.currentPage + 1) % (mPageView.totalPage + 1);
                    mPageView.GotoPage(toPage, true);
                }
            }
            // The timer grows every frame; the check above resets it once it passes three seconds.
            bannerTimer += Time.deltaTime;
        }

        void CreateTable()
        {
            var cellHeight = 100;
            GameObject tableItem = Resources.Load<GameObject>("TableItem");
            if (_tables != null)
            {
                float width = P2.rect.width;
                // Each row is 100 units, so five entries give a 500-high list placed just below
                // the banner strip.
                tableRoot.sizeDelta = new Vector2(width, _tables.Count * cellHeight);
                tableRoot.anchoredPosition = new Vector2(0, -bannerHeight);
                for (int i = 0; i < tableRoot.childCount; i++)
                {
                    Destroy(tableRoot.GetChild(i).gameObject);
                }
                for (int i = 0; i < _tables.Count; i++)
                {
                    DisplayModel dm = _tables[i];
                    GameObject cell = Instantiate(tableItem);
                    cell.transform.SetParent(tableRoot);
                    cell.transform.localScale = Vector3.one;
                    cell.GetComponent<TableItemScript>().Setup(dm, i + 1);
                    cell.GetComponent<RectTransform>().sizeDelta = new Vector2(width, cellHeight);
                    cell.GetComponent<RectTransform>().anchoredPosition = Vector2.down * i * cellHeight;
                }
            }
        }

        /// <summary>
        /// Reverses OpenP2: slides the panel down, then fades the background, with Mask active
        /// throughout. The close callback runs only after both animations finish.
        /// </summary>
        public IEnumerator Close()
        {
            GetComponent<AudioSource>().PlayOneShot(closeSound);
            Mask.gameObject.SetActive(true);
            yield return P2.DOAnchorPos(Vector2.down * 2000, 0.5f).SetEase(Ease.InCubic).WaitForCompletion();
            P2.gameObject.SetActive(false);
            yield return bgPanel.GetComponent<Graphic>().DOFade(0f, 0.4f).WaitForCompletion();
            bgPanel.gameObject.SetActive(false);
            Mask.gameObject.SetActive(false);
            if (mOnClickClose != null)
            {
                mOnClickClose();
            }
            // Yields on the unload so the coroutine ends after the assets are freed.
            yield return Resources.UnloadUnusedAssets();
        }

        private void Refresh()
        {
            Rect safeArea = GetSafeArea();
            // Anchors are only rewritten when the safe area changes, so calling this every frame
            // is cheap.
            if (safeArea != LastSafeArea)
                ApplySafeArea(safeArea);
        }

        Rect GetSafeArea()
        {
            // Outside the editor the device value is returned as is.
            Rect safeArea = Screen.safeArea;
            if (Application.isEditor)
            {
                if (Sim != SimDevice.None)
                {
                    Rect nsa = new Rect(0, 0, Screen.width, Screen.height);
                    switch (Sim)
                    {
                        case SimDevice.iPhoneX:
                            // Height greater than width picks the portrait entry; a square screen
                            // takes the landscape one.
                            if (Screen.height > Screen.width)
                            {
                                nsa = NSA_iPhoneX[0];
                            }
                            else
                            {
                                nsa = NSA_iPhoneX[1];
                            }
                            break;
                        case SimDevice.iPhoneXsMax:
                            if (Screen.height > Screen.width)
                            {
                                nsa = NSA_iPhoneXsMax[0];
                            }
                            else
                            {
                                nsa = NSA_iPhoneXsMax[1];
                            }
                            break;
                    }
                    safeArea = new Rect(Screen.width * nsa.x, Screen.height * nsa.y, Screen.width * nsa.width, Screen.height * nsa.height);
                }
            }
            return safeArea;
        }

        /// <summary>
        /// Turns a pixel rect into normalised anchors for Panel. E.g. on a 1000x2000 screen a safe
        /// area at y=100 with height 1800 gives anchors (0, 0.05) to (1, 0.95).
        /// </summary>
        void ApplySafeArea(Rect r)
        {
            // The raw rect is stored before the axis overrides so Refresh compares against the
            // unmodified value.
            LastSafeArea = r;

            // Ignore x-axis?
            if (!ConformX)
            {
                r.x = 0;
                r.width = Screen.width;
            }

            // Ignore y-axis?
            if (!ConformY)
            {
                r.y = 0;
                r.height = Screen.height;
            }

            // Convert safe area rectangle from absolute pixels to normalised anchor coordinates
            Vector2 anchorMin = r.position;
            Vector2 anchorMax = r.position + r.size;
            anchorMin.x /= Screen.width;
            anchorMin.y /= Screen.height;
            anchorMax.x /= Screen.width;
            anchorMax.y /= Screen.height;
            Panel.anchorMin = anchorMin;
            Panel.anchorMax = anchorMax;

            Debug.LogFormat("New safe area applied to {0}: x={1}, y={2}, w={3}, h={4} on full extents w={5}, h={6}",
                Panel.name, r.x, r.y, r.width, r.height, Screen.width, Screen.height);
        }

        /// <summary>
        /// Closes the panel and also hides the entry button if one exists.
        /// </summary>
        public void CloseAll()
        {
            StartCoroutine(Close());
            if (MoreGameButton)
            {
                MoreGameButton.Hide();
            }
        }
    }
}
