/*
 * Draws each winning payline as a Vectrosity line with a particle head running along it, blinks
 * the winning symbols on 3D reels, and places highlight prefabs on scatter wins. Lines and
 * particle effects are pooled in _linesCache and _paylineParticles: an entry is marked busy while
 * a coroutine uses it and is handed back when that coroutine ends. HidePayline stops the tracked
 * coroutines and hands every entry back. CleanUp, run on disable and on destroy, frees the pooled
 * objects and the canvas, and CreateLine re-instantiates the canvas when it is needed again.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;

using Debug = FC.Debug;

public class PaylineVectrosity : PaylineController    
{
    /// <summary>
    /// One pooled line; _busy is true from CreateLine until ReturnToCache, and _go is the line's
    /// own GameObject, toggled along with the line's active flag.
    /// </summary>
    private class CachedLine
    {
        public Vectrosity.VectorLine    _line;
        public bool                     _busy;
        public GameObject               _go;
    }

    private const float WIDESCREEN_HEIGHT = 720;

    #region Infornator fields

    [SerializeField]
    private bool                    _3dReels;
    [SerializeField]
    private bool                    _showImmediately;
    [SerializeField]
    private PaylineFx               _paylineParticlesPrefab;
    [SerializeField]
    private Transform               _scatterHighlightPrefab;
    [SerializeField]
    private float                   _paylineWidth = 6;
    [SerializeField]
    private Canvas                  _canvasPrefab;
    [SerializeField]
    private Texture                 _lineTexture;
    /// <summary>
    /// With 0.08125 and a 720-pixel screen the line is 0.08125 * 720 = 58.5 pixels wide; on a
    /// 1080-pixel screen it is 87.75.
    /// </summary>
    [SerializeField]
    private float _paylineHeightPercent = 0.08125f; //this is the payline width in percent of the total screen height

    #endregion

    /// <summary>
    /// Holds the running symbol blink so other code can see whether it is in progress;
    /// ShowSymbols3DCor sets it back to null at its end.
    /// </summary>
    private IEnumerator             _showSymbols3DCor;
    /// <summary>
    /// Every line handed out by CreateLine is appended here so ShowPayline can reactivate them all
    /// at once.
    /// </summary>
    private List<Vectrosity.VectorLine>          _vectorLines = new List<Vectrosity.VectorLine>();
    private List<PaylineFx>         _paylineParticles = new List<PaylineFx>();
    private List<Transform>         _scatterHighlights = new List<Transform>();
    private Canvas                  _canvas;
    private Material                _lineMaterial;
    private List<CachedLine>        _linesCache = new List<CachedLine>();
    /// <summary>
    /// Only the coroutines listed here are stopped by HidePayline; the 3D symbol blink and the
    /// scatter coroutines are never added.
    /// </summary>
    private List<IEnumerator>       _lineCors = new List<IEnumerator>();

    /// <summary>
    /// Static, so the last UpdatePaylineSize call sets the width used by every instance.
    /// </summary>
    public static float _realPaylineWidthPixels = 10;

    protected override void Awake()
    {
        base.Awake();
        // The width must be known before any line is created, because CreateLine reads it through
        // its callers.
        UpdatePaylineSize();
        

        if (_canvasPrefab != null)
        {
            _canvas = Instantiate(_canvasPrefab);
        }
    }

    public override void UpdatePaylineSize(int overrideHeight = -1) {
        // Passing -1, the default, falls back to the live screen height; any other value lets the
        // caller size lines for a height the screen does not have yet.
        int screen_height = (overrideHeight != -1) ? overrideHeight : Screen.height;
        _realPaylineWidthPixels = _paylineHeightPercent * screen_height; //this is fixed to the screen resolution
        FC.Debug.Log("PaylineVectrosity.UpdatePaylineSize: Height is: " + screen_height + ", new payline width is: " + _realPaylineWidthPixels);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        CleanUp();
    }

    /// <summary>
    /// Disabling frees everything, not just hides it, so after re-enabling, lines, particles and
    /// the canvas are built again on first use.
    /// </summary>
    private void OnDisable()
    {
        CleanUp();
    }

    #region Local
    /// <summary>
    /// Safe to run twice, as on disable followed by destroy: the second pass finds empty lists and
    /// a null canvas.
    /// </summary>
    private void CleanUp()
    {
        DestroyAllLines();
        DestroyAllScatterHighlights();
        DestroyAllParticles();

        if (_canvas != null)
        {
            Destroy(_canvas.gameObject);
            _canvas = null;
        }
    }

    protected override void ShowPayline()
    {
        base.ShowPayline();

        for (int i = 0; i < _vectorLines.Count; ++i)
        {
            _vectorLines[i].active = true;
        }
    }

    /// <summary>
    /// Stops the running line coroutines and returns every cached line to the pool.
    /// </summary>
    protected override void HidePayline()
    {
        base.HidePayline();

        // The coroutines are stopped before the lines are pooled; otherwise a running ShowFxCor
        // would keep drawing into a line that CreateLine may already have handed to another
        // payline.
        for (int i = 0; i < _lineCors.Count; ++i)
        {
            StopCoroutine(_lineCors[i]);
        }
        _lineCors.Clear();

        int len = _linesCache.Count;
        for (int i = 0; i < len; ++i)
        {
            ReturnToCache(_linesCache[i]);
        }

        // Particles are only deactivated and pooled here; DestroyAllParticles is what frees them.
        DoneWithAllParticles();
    }

    /// <summary>
    /// On 3D reels the particle trail and the symbol blink run side by side. On 2D reels it is
    /// either the flashing static line or the particle trail, chosen by _showImmediately. Only the
    /// trail or line coroutine is tracked for HidePayline.
    /// </summary>
    protected override void ShowInARowMatchPayline(PaylineSymbolPositions payline, bool firstItem, int index)
    {
        float animTime = SlotMachine._paylineAnimTime;
        ShowPayline();
        IEnumerator cor = null;
        if (_3dReels)
        {        
            cor = ShowFxCor(payline, index, animTime);           
            _showSymbols3DCor = ShowSymbols3DCor(payline, index, animTime);
            StartCoroutine(_showSymbols3DCor);
        }
        else
        {
            if (_showImmediately)
            {
                cor = ShowLinesImmediatelyCor(payline, index, animTime);
            }
            else
            {
                cor = ShowFxCor(payline, index, animTime);
            }
        }

        if (cor != null)
        {
            _lineCors.Add(cor);
            StartCoroutine(cor);
        }
    }

    protected override void ShowScatterMatchPayline(PaylineSymbolPositions payline)
    {
        float animTime = SlotMachine._paylineAnimTime;
        IEnumerator cor = null;
        if (_3dReels)
        {
            cor = ShowSymbols3DCor(payline, 0, animTime);
            _showSymbols3DCor = cor;
        }
        else
        {
            cor = ShowScatterPaylineCor(payline, animTime);
        }

        if (cor != null)
        {
            StartCoroutine(cor);
        }
    }

    /// <summary>
    /// The highlights are removed after one payline animation time. With highlighting turned off in
    /// the theme config, the coroutine ends at once and shows nothing.
    /// </summary>
    private IEnumerator ShowScatterPaylineCor(PaylineSymbolPositions payline, float animTime)
    {
        bool highlightWins = SlotMachine.instance._themeConfig._highlightScatterPaylines;
        if (highlightWins)
        {
            for (int i = 0; i < payline._positions.Length; ++i)
            {
                HighlightScatterSymbol(_scatterHighlightPrefab, this.transform, payline, payline._positions[i]);
            }
            yield return new WaitForSeconds(animTime);
            DestroyAllScatterHighlights();            
        }
    }

    private IEnumerator ShowSymbols3DCor(PaylineSymbolPositions payline, int index, float animTime)
    {
        List<ReelSymbol3D> activeSymbols = new List<ReelSymbol3D>();
        List<ReelSymbol3D> inactiveSymbols = new List<ReelSymbol3D>();
        for (int i = 0; i < payline._paylineResult._count; ++i)
        {
            ReelSymbol3D symbol = payline.GetSymbol(i) as ReelSymbol3D;
            if (symbol == null) continue;
            
            if (payline._paylineResult._match == PaylineResultMatchType.InARow)
            {
                if (i < payline._paylineResult._count)
                {
                    activeSymbols.Add(symbol);
                }
                else
                {
                    inactiveSymbols.Add(symbol);
                }
            }
            else
            {
                activeSymbols.Add(symbol);
            }
        }

        // The five waits below use 5/9 of animTime: for animTime 0.9 each step is 0.1 s and the
        // blink takes 0.5 s. Symbols go off, on, off, on, off and finally on, so they end lit.
        float shortTime = animTime / 9.0f;

        inactiveSymbols.ForEach(s => { if (s != null) s.TurnOff(false); });
        activeSymbols.ForEach(s => { if (s != null) s.TurnOff(false); });
        yield return new WaitForSeconds(shortTime);

        activeSymbols.ForEach(s => { if (s != null) s.TurnOn(false); });
        yield return new WaitForSeconds(shortTime);
        activeSymbols.ForEach(s => { if (s != null) s.TurnOff(false); });
        yield return new WaitForSeconds(shortTime);

        activeSymbols.ForEach(s => { if (s != null) s.TurnOn(false); });
        yield return new WaitForSeconds(shortTime);
        activeSymbols.ForEach(s => { if (s != null) s.TurnOff(false); });
        yield return new WaitForSeconds(shortTime);

        activeSymbols.ForEach(s => { if (s != null) s.TurnOn(false); });
        _showSymbols3DCor = null;
    }

    /// <summary>
    /// Animates a line whose head sweeps from the first to the last payline position over the head
    /// animation time, while the tail follows with a delay of tailAnimTime. The particle effect
    /// rides on the head. The loop runs head + tail time, then waits tailAnimTime more before the
    /// line and the effect go back to their pools.
    /// </summary>
    private IEnumerator ShowFxCor(PaylineSymbolPositions payline, int index, float animTime)
    {
        Color paylineColor = GetPaylineColor(payline);

        PaylineFx fx = CreateParticles(payline._localPositions[0], paylineColor, _arePaylinesShown);
        // Without a particle prefab no line is drawn either, since the trail timing comes from the
        // effect's settings.
        if (fx == null)
        {
            yield break;
        }

        float headAnimTime = fx._settings._headAnimationTime;
        float tailAnimTime = fx._settings._tailAnimationTime;
        float segmentAnimTime = headAnimTime / (payline._localPositions.Length + 1);

        CachedLine line = CreateLine(paylineColor,_realPaylineWidthPixels);
        if (line != null)
        {
            line._line.smoothColor = true;
        }

        int prevFXSeg = 0;
        float totalAnimTime = headAnimTime + tailAnimTime;
        float timeElapsed = 0;

        float percentPerSegment = 1.0f / (payline._positions.Length);
        do
        {
            // The tail percent stays at 0 until tailAnimTime has passed, then advances at the same
            // rate as the head, so the tail runs the same path tailAnimTime seconds behind it.
            float headPercent = Mathf.Clamp01(timeElapsed / headAnimTime);
            float tailPercent = Mathf.Clamp01((timeElapsed - tailAnimTime) / headAnimTime);

            // For 5 positions each segment is 0.2 of the path; headPercent 0.5 gives segment 2 at
            // (0.5 - 0.4) / 0.2 = 0.5 of its length. At headPercent 1 the index is clamped to 4
            // with a fraction of 1, which PointAtSegment resolves to the last point.
            int headSegIdx = Mathf.Min((int)(headPercent / percentPerSegment), payline._positions.Length - 1);
            int tailSegIdx = Mathf.Min((int)(tailPercent / percentPerSegment), payline._positions.Length - 1);

            float tailSegPercent = (tailPercent - tailSegIdx * percentPerSegment) / percentPerSegment;
            float headSegPercent = (headPercent - headSegIdx * percentPerSegment) / percentPerSegment;

            List<Vector3> pts = new List<Vector3>();
            List<Color32> colors = new List<Color32>();

            for(int i=0; i < payline._localPositions.Length; ++i)
            {
                float ptPercent = (float)i/(float)payline._localPositions.Length;
                if (ptPercent >= tailPercent && ptPercent <= headPercent)
                {
                    pts.Add(payline._positions[i]);
                }
            }

            // The interpolated tail and head points cap the list, so the visible part starts and
            // ends between symbols rather than jumping from one symbol to the next.
            Vector3 tailPos = PointAtSegment(payline, tailSegIdx, tailSegPercent, false);
            pts.Insert(0, tailPos);

            Vector3 headPos = PointAtSegment(payline, headSegIdx, headSegPercent, false);
            pts.Add(headPos);

            int count = pts.Count;
            for(int i=0; i < count - 1; ++i)
            {
                // A line with count points has count - 1 segments, and each segment gets one
                // gradient color sampled at i / count from the tail end.
                colors.Add((Color32)fx._settings._lineColors.Evaluate((float)i / (float)count));
            }

            if (line != null)
            {
                line._line.points3 = pts;
                line._line.SetColors(colors);
                line._line.Draw3D();
            }

            // On the frame the head enters a new segment, the particles snap to that segment's
            // start; on later frames they follow the head. The effect uses local positions because
            // it is parented to the reels holder.
            if(prevFXSeg != headSegIdx)
            {
                MoveParticlesTo(fx, PointAtSegment(payline, headSegIdx, 0, true));
                prevFXSeg = headSegIdx;
            }
            else
            {
                MoveParticlesTo(fx, PointAtSegment(payline, headSegIdx, headSegPercent, true));
            }

            // Yields for one frame; Time.deltaTime then adds that frame's duration to the clock.
            yield return 1;
            timeElapsed += Time.deltaTime;
        }
        while (timeElapsed < totalAnimTime);

        yield return new WaitForSeconds(tailAnimTime);

        ReturnToCache(line);
        DestroyParticles(fx);
    }

    /// <summary>
    /// Returns a point a given fraction of the way along a segment, in world or local coordinates.
    /// On the last point there is no next point, so the segment collapses and the last point itself
    /// is returned.
    /// </summary>
    private Vector3 PointAtSegment(PaylineSymbolPositions payline, int segmentIdx, float percent, bool local)
    {
        Vector3[] points = local ? payline._localPositions : payline._positions;

        Vector3 a = points[segmentIdx];
        Vector3 b = (segmentIdx + 1) >= points.Length ? points[segmentIdx] : points[segmentIdx + 1];

        return Vector3.Lerp(a, b, percent);
    }

    private IEnumerator ShowLinesImmediatelyCor(PaylineSymbolPositions payline, int index, float animTime)
    {
        // A fully transparent payline also gets a fully transparent shadow, so nothing is visible.
        Color shadowColor = new Color(0, 0, 0, 0.5f);
        Color paylineColor = GetPaylineColor(payline);
        if (paylineColor.a <= 0)
        {
            shadowColor.a = 0;
        }
        // Each payline index gets its own z layer 5 units apart, and the shadow sits 2 units lower
        // and 1 unit further along z than its line. For index 2 the line is at z -10 and the
        // shadow at z -9.
        Vector3 shadowLineOffset = new Vector3(0, -2, -index * 5 + 1);
        Vector3 lineOffset = new Vector3(0, 0, -index * 5);

        int len = payline._positions.Length;
        CachedLine line = CreateLine(paylineColor,_realPaylineWidthPixels);
        CachedLine lineShadow = CreateLine(shadowColor,_realPaylineWidthPixels);
        line._line.points3.Clear();
        lineShadow._line.points3.Clear();
        for (int i = 0; i < len; ++i)
        {
            lineShadow._line.points3.Add(payline._positions[i] + shadowLineOffset);
            line._line.points3.Add(payline._positions[i] + lineOffset);
        }
        lineShadow._line.Draw3D();
        line._line.Draw3D();
        
        // The four quarter waits show the line, hide it, show it again, then pool it, so the whole
        // sequence takes animTime.
        yield return new WaitForSeconds(animTime / 4f);

        line._line.active = false;
        lineShadow._line.active = false;
        yield return new WaitForSeconds(animTime / 4f);

        line._line.active = true;
        lineShadow._line.active = true;
        yield return new WaitForSeconds(animTime / 4f);

        ReturnToCache(line);
        ReturnToCache(lineShadow);
        yield return new WaitForSeconds(animTime / 4f);

    }

    /// <summary>
    /// Reuses the first idle pooled line and only builds a new one when all are busy. New lines go
    /// on the reels overlay layer and onto the canvas.
    /// </summary>
    private CachedLine CreateLine(Color color,float width)
    {
        bool hasCachedLine = false;
        CachedLine cache = _linesCache.Find(l => !l._busy);
        Vectrosity.VectorLine line;
        if (cache == null)
        {
            line = new Vectrosity.VectorLine("Payline", new List<Vector3>(), width, Vectrosity.LineType.Continuous, Vectrosity.Joins.Weld);
            if (_paylineParticlesPrefab != null)
            {
                // The material is made once from the particle prefab's line material and shared by
                // every line; its tint takes the color of the line that happened to be created
                // first.
                if (_lineMaterial == null)
                {
                    _lineMaterial = new Material(_paylineParticlesPrefab._lineMaterial);
                    if (_lineMaterial.HasProperty("_TintColor"))
                    {
                        _lineMaterial.SetColor("_TintColor", color);
                    }
                }
                line.material = _lineMaterial;
            }
            line.color = color;
            line.layer = LayerMask.NameToLayer(Layers.reelsOverlay);

            // The canvas may have been destroyed by CleanUp after a disable, so it is built again
            // here before the line is attached.
            if (_canvas == null && _canvasPrefab != null)
            {
                _canvas = Instantiate(_canvasPrefab);
            }

            if (_canvas != null)
            {
                line.SetCanvas(_canvas);
            }

            cache = new CachedLine()
            {
                _line = line,
                _busy = true,
                _go = line.rectTransform.gameObject
            };

            _linesCache.Add(cache);
        }
        else
        {
            hasCachedLine = true;
            line = cache._line;
            cache._busy = true;
            cache._line.active = true;
            cache._line.lineWidth = width;
            cache._line.color = color;
            cache._go.SetActive(true);
        }

        _vectorLines.Add(cache._line);
        return cache;
    }

    /// <summary>
    /// The line is only hidden and marked idle, so CreateLine can hand it out again;
    /// DestroyAllLines is what frees it.
    /// </summary>
    private void ReturnToCache(CachedLine cache)
    {
        cache._line.active = false;
        cache._go.SetActive(false);
        cache._busy = false;
    }

    private void DestroyLine(Vectrosity.VectorLine line)
    {
        if (line != null)
        {
            _vectorLines.Remove(line);
            Vectrosity.VectorLine.Destroy(ref line);
        }
    }

    private void DestroyAllLines()
    {
        FC.Debug.Log("PaylineVectrosity.DestroyAllLines");
        // Each pooled line is destroyed through Vectrosity; both lists are then emptied so no
        // stale references remain.
        for (int i = 0; i < _linesCache.Count; ++i)
        {
            DestroyLine(_linesCache[i]._line);
        }
        _vectorLines.Clear();
        _linesCache.Clear();
    }

    private void HighlightScatterSymbol(Transform prefab, Transform parent, PaylineSymbolPositions payline, Vector3 paylinePosition)
    {
        if (prefab == null) return;

        // Highlights are parented to this controller and tinted with the payline color when they
        // carry a ColorableObject.
        Transform highlight = FCUtils.InstantiateAsChild(prefab, parent);
        _scatterHighlights.Add(highlight);
        highlight.position = paylinePosition;

        ColorableObject colObject = highlight.GetComponent<ColorableObject>();
        if (colObject != null)
        {
            colObject._color = GetPaylineColor(payline);
        }
    }

    private void DestroyScatterHighlight(Transform highlight)
    {
        if (highlight != null)
        {
            _scatterHighlights.Remove(highlight);
        }
    }

    private void DestroyAllScatterHighlights()
    {
        foreach (Transform h in _scatterHighlights)
        {
            Destroy(h.gameObject);
        }

        _scatterHighlights.Clear();
    }

    /// <summary>
    /// Reuses an idle effect from the pool, or instantiates one under the reels holder. Its
    /// transform is reset to a local pose at the given position. Simplify is applied when the flag
    /// is set, and the caller passes whether paylines are already being shown.
    /// </summary>
    private PaylineFx CreateParticles(Vector3 position, Color color, bool simplify)
    {
        if (_paylineParticlesPrefab == null)
        {
            Debug.LogError("Payline fx prefab is NULL");
            return null;
        }

        PaylineFx fx = _paylineParticles.Find(l => !l._busy);
        if (fx == null)
        {
            fx = Instantiate(_paylineParticlesPrefab);
            fx._t.SetParent(SlotMachine.instance._reelsHolder);
            _paylineParticles.Add(fx);
        }


        fx._busy = true;
        fx._t.localPosition = position;
        fx._t.localRotation = Quaternion.identity;
        fx._t.localScale = Vector3.one;
        fx.gameObject.SetActive(true);

        if (simplify)
        {
            fx.Simplify();
        }

        return fx;
    }

    private void DestroyParticles(PaylineFx fx)
    {
        if (fx == null) return;
        fx.Clear();
        fx.gameObject.SetActive(false);
        fx._busy = false;
    }

    /// <summary>
    /// Pools every busy effect without destroying any of them.
    /// </summary>
    private void DoneWithAllParticles()
    {
        int i = 0;
        int count = _paylineParticles.Count;

        for (; i < count; ++i)
        {
            if (_paylineParticles[i]._busy)
            {
                DestroyParticles(_paylineParticles[i]);
            }
        }
    }

    private void DestroyAllParticles()
    {
        foreach (PaylineFx fx in _paylineParticles)
        {
            if (fx != null)
            {
                Destroy(fx.gameObject);
            }
        }

        _paylineParticles.Clear();
    }

    private void MoveParticlesTo(PaylineFx fx, Vector3 newPos)
    {
        if (fx == null)
        {
            return;
        }

        fx._t.localPosition = newPos;
    }

    /// <summary>
    /// Because of Conditional, calls to this method are compiled out unless
    /// DEBUG_PAYLINE_VECTROSITY is defined.
    /// </summary>
    [Conditional("DEBUG_PAYLINE_VECTROSITY")]
    private void DebugLog(string msg)
    {
        FC.Debug.Log("PaylineVectrosity." + msg);
    }
    #endregion
}
