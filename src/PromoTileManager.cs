/*
 * Keeps at most one downloaded promo tile in the lobby scroll view. When PromoManager reports
 * active promos, the first one with a tile URL is downloaded as an asset bundle. Its prefab is
 * then loaded in a coroutine and instantiated under _promoTileRoot, replacing any earlier tile; if
 * no promo has a tile, the tile is destroyed and the placeholder may return. _isDownloading blocks
 * overlapping downloads and clicks. _downloadRequest keeps the bundle until DestroyPromoTile
 * releases it with DoneWithAssetBundle. Every tile change refreshes the HorizontalScrollSnap pager
 * a few frames later.
 */
using FC;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System.Collections;
using System.Collections.Generic;
using Debug = FC.Debug;

public class PromoTileManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null while no manager exists.
    /// </summary>
    public static PromoTileManager instance;
    // any info we might need to use when pressing the tile
    public PromoInfo _promoInfo { get; private set; }

    public GameObject _noPromosTile; // tile to show when no active promos ... this is also the spot where new tiles pop in
    public RectTransform _promoTileRoot; // old tile is destroyed and new tile created here
    public HorizontalScrollSnap _scrollSnap;

    /// <summary>
    /// The tile currently shown; null until a bundle finishes loading and again after
    /// DestroyPromoTile.
    /// </summary>
    GameObject _promoTile;
    DownloadRequest _downloadRequest;
    bool _isDownloading; // used to prevent multiple downloads

    void Awake()
    {
        instance = this;

        PromoManager._onCheckedForActivePromos += OnCheckedForActivePromos;
        // Runs once right away, so promos that were already active before this object woke still
        // get a tile.
        OnCheckedForActivePromos(PromoManager.GetActivePromos());
    }

    void OnDestroy()
    {
        instance = null;

        PromoManager._onCheckedForActivePromos -= OnCheckedForActivePromos;

        // Releases the tile and its bundle, so nothing stays held after the manager is gone.
        DestroyPromoTile();
    }

    /// <summary>
    /// Moves a tile created elsewhere into the same scroll root, keeping its world position, gives
    /// it the same fixed 227 by 372 minimum size and hides the placeholder.
    /// </summary>
    public void MoveToScrollView(UITileNew uiTile)
    {
        // setup static layout elements. Childrens layout elements will be overriden by SetScrollViewContents() logic.
        var layout = HelperMethods.GetOrAddComponent<LayoutElement>(uiTile);
        layout.minWidth = 227f;
        layout.minHeight = 372f;

        uiTile.transform.SetParent(_promoTileRoot, true);
        uiTile.transform.localScale = Vector3.one; // force scale

        _noPromosTile.SetActive(false); // hide when promo is running

        RefreshPager();
    }

    public void RefreshPager()
    {
        // The condition counts its own calls: frames is 0 and then 1 on the first two checks,
        // which return false, and the third check returns true, so the snap refresh runs only
        // after the layout has had frames to add or remove pages.
        int frames = 0;
        HelperMethods.CallAfterCondition(
            () => {
                if (_scrollSnap != null && _scrollSnap.gameObject != null) {
                    _scrollSnap.Refresh();
                }
            },
            () => {
                // wait few frames for prefab to actually add or remove tiles form the scroll view
                // wait for scroll success because of this
                // https://forum.unity.com/threads/horizontalscrollsnap-horizontal-scrollview-does-not-update-number-of-pages-unless-pointed-in-editor.526916/#post-6347925
                return frames++ > 1;
            }
        );
    }

    public bool OnClick()
    {
        // don't start another download or handle click when already downloading
        if (!_isDownloading && _promoInfo != null) {
            PromoManager.DownloadAndShowPromo(_promoInfo);
            // tile click does various action inside DynamicPromoText itself
            return true;
        }
        return false;
    }

    void OnCheckedForActivePromos(List<PromoInfo> activePromos)
    {
        // Calls that arrive during a download or while a slot machine is open are dropped, not
        // queued.
        if (_isDownloading || UiManager.instance.InSlotMachine) {
            return;
        }

        // show first valid tile
        foreach (var info in activePromos) {
            if (!string.IsNullOrEmpty(info._tileUrl)) {
                // only re-download tile if we're not alreay downloading it
                if (_downloadRequest == null || _downloadRequest._userData != info._tileUrl) {
                    // Only the first promo with a tile URL is considered. If the current request's
                    // user data already equals this URL, that tile is in place and is not
                    // downloaded again.
                    DownloadTile(info);
                }
                return; // break after first active promo we didnt handle
            }
        }

        // no there are no active promos
        _promoInfo = null;
        DestroyPromoTile();

        // The placeholder comes back only when the scroll root has no children, so tiles moved in
        // by MoveToScrollView keep it hidden.
        if (_promoTileRoot.childCount == 0) {
            _noPromosTile.SetActive(true);
        }
    }

    void DownloadTile(PromoInfo info)
    {
        // _promoInfo is set before the download starts, so OnClick and the new tile's texts use
        // this promo.
        _promoInfo = info;
        string url = info._tileUrl;
        _isDownloading = true;

        var callback = new DownloadRequestCallbackGroup {
            _successCb = OnTileDownloaded,
            _assetBundleLoadedCb = OnTileBundleLoaded,
            _errorCb = OnTileDownloadError,
        };

        // The URL is passed both as the address and as the request's user data, which later names
        // the asset loaded from the bundle and marks which tile is in flight.
        DownloadManager.instance.DownloadPromo(url, DownloadRequestSource.PromoTile, callback, 0, url);
    }

    void OnTileDownloadError(DownloadRequest request)
    {
        // Clears the in-flight flag so a later active-promo check can try again; _promoInfo still
        // refers to this promo.
        _isDownloading = false;
        Debug.Log("PromoTileManager.OnTileDownloadError: tile " + request._userData);
    }

    public bool OnTileDownloaded(DownloadRequest request)
    {
        Debug.Log("PromoTileManager.OnTileDownloaded: success! tile " + request._userData + ", path " + request._path);

        // Loads the bundle only while the manager exists and is active in the hierarchy; otherwise
        // it clears the flag and releases the download at once.
        if (instance != null && gameObject != null && gameObject.activeInHierarchy) {
            request.LoadAssetBundle(DownloadRequestSource.PromoTile);
        } else {
            // This is an edge case where our promo boot info is requesting tiles that arent visible because they arent for the current platform.
            Debug.Log("PromoTileManager.OnTileDownloaded: tile hidden or destroyed, not loading bundle");
            _isDownloading = false;
            request.DoneWithAssetBundle(DownloadRequestSource.PromoTile);
        }
        return true;
    }

    void OnTileBundleLoaded(DownloadRequest request)
    {
        // The coroutine runs on Brain, so loading does not depend on this object staying active; a
        // destroyed manager is checked after the load instead.
        Brain.instance.StartCoroutine(OnPromoBundleLoadedCor(request));
    }
    IEnumerator OnPromoBundleLoadedCor(DownloadRequest request)
    {
        Debug.Log("PromoTileManager.OnPromoBundleLoadedCor: start request(" + request + ")");
        Debug.Log("PromoTileManager.OnPromoBundleLoadedCor: request._assetBundle(" + request._assetBundle + "), request._userData(" + request._userData + ")");
        // The asset requested from the bundle is named by the tile URL stored in _userData.
        var load = request._assetBundle.LoadAssetAsync(request._userData);

        yield return load;
        Debug.Log("PromoTileManager.OnPromoBundleLoadedCor: loaded " + load);

        // Cleared before the checks below, so a failed or aborted load still allows the next
        // download.
        _isDownloading = false;

        if (load.asset == null) {
            string msg = "PromoTileManager.OnPromoBundleLoaded: COULD NOT LOAD TILE: " + request._userData + ", " + request._path;
            Debug.LogError(msg);
            ConsoleLog.instance.SendLogDump(false, RemoteSaves.LogDumpType.GenericError);
            // Something is wrong with the promo tile we downloaded.
            // Note: There is a network level check to make sure we don't download broken promos, but if we get here its probably that we changed file formats or some other change that breaks all promos.
            DownloadManager.instance.DeleteFile(request._filename);
            yield break;
        }

        // Unity's overloaded equality reports a destroyed object as null, so this catches the
        // manager being destroyed during the asynchronous load.
        if (gameObject == null) {
            Debug.Log("PromoTileManager: finished loading tile but tile root is destroyed. aborting " + request._userData);
            request.DoneWithAssetBundle(DownloadRequestSource.PromoTile);
            yield break;
        }

        Debug.Log("PromoTileManager.OnPromoBundleLoadedCor: load.asset " + load.asset);
        // The previous tile and its bundle are released before the new request is stored below, so
        // at most one tile bundle is held.
        DestroyPromoTile();
        var prefab = load.asset as GameObject;
        ShowPromoTile(prefab);

        _downloadRequest = request;
        Debug.Log("PromoTileManager.OnPromoBundleLoadedCor: complete");
    }

    /// <summary>
    /// The tile is parented without keeping world position and then moved onto the placeholder, so
    /// it appears where the placeholder sat.
    /// </summary>
    void ShowPromoTile(GameObject prefab)
    {
        // by default spawn at same pos as the "no promos tile" 
        _promoTile = Instantiate(prefab);
        _promoTile.transform.SetParent(_promoTileRoot);
        _promoTile.transform.position = _noPromosTile.transform.position;
        _promoTile.transform.localScale = Vector3.one;

        // setup static layout elements. Childrens layout elements will be overriden by SetScrollViewContents() logic.
        var layout = _promoTile.AddComponent<LayoutElement>();
        layout.minWidth = 227f;
        layout.minHeight = 372f;

        // hide the normal tile behind this one because there might be transparent tiles
        _noPromosTile.SetActive(false);

        // offset the promo anchors by half tile height to align old tile and new tile
        var themeSelector = _promoTile.GetComponent<ThemeSelectorCard>();
        if (themeSelector == null) {
            for (int i = 0; i < _promoTile.transform.childCount; i++) {
                var child = _promoTile.transform.GetChild(i);
                // Each direct child moves down 40 local units; tiles carrying a ThemeSelectorCard
                // are left as they are.
                child.localPosition -= new Vector3(0, 40, 0);
            }
        }

        // show texts and info on promo tiles
        var texts = _promoTile.GetComponentsInChildren<DynamicPromoText>();
        foreach (var text in texts) {
            // Uses the PromoInfo overload, so each text picks its combo by its own _comboId.
            text.Init(_promoInfo);
        }

        RefreshPager();
    }

    void DestroyPromoTile()
    {
        // Each field is cleared after it is released, so a second call destroys or releases
        // nothing twice.
        if (_promoTile != null) {
            Destroy(_promoTile);
            _promoTile = null;
        }
        if (_downloadRequest != null) {
            _downloadRequest.DoneWithAssetBundle(DownloadRequestSource.PromoTile);
            _downloadRequest = null;
        }
        // The pager refresh runs even when there was nothing to destroy.
        RefreshPager();
    }
}
