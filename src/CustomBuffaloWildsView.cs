/*
 * Plays the visuals for a slot mechanic that turns whole reels wild and drops extra wild symbols
 * onto single cells, and then writes real wild symbols into the reels. Init hooks four machine
 * events; OnMachineLoad then builds one effect per reel and two pools. OnSpinStart must run before
 * the reel effect callbacks, because it fills the delay arrays that OnReelVfx reads with running
 * counters. OnReelVfx schedules animations and temporary static wild overlays. When the reels
 * stop, OnReelsStopped sets the wild sprite on the real symbols and returns every pooled overlay
 * and animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomBuffaloWildsView : CustomMechanicsView {
    public GameObject _staticWildPrefab;
    public SkeletonAnimation _reelVfxPrefab;
    public SkeletonAnimation _extraWildsPrefab;
    public Vector2 _reelAnimOffset;
    public Vector2 _extraWildAnimOffset;
    public float[] _wildReelSymbolShowDelays;
    public float[] _extraWildSymbolShowDelays;
    public float[] _extraWildAnimStartTimes;
    public float _wildReelBase;
    public float _wildReelInterval;
    public float _wildReelRandomnness;
    public float _extraWildBase;
    public float _extraWildInterval;
    public float _extraWildRandomness;
    public FCSoundClip _animSound;

    private CustomBuffaloWilds _model;
    private SkeletonAnimation[] _reelAnims;
    private ObjectPool<Transform> _staticWildPool;
    private ObjectPool<SkeletonAnimation> _extraWildAnimPool;
    private int _wildReelCount, _extraWildCount;
    private float[] _wildReelDelays, _extraWildDelays;

    protected override void Init() {
        // The model is fetched once here and read on every later event, so its wild reel ids and
        // extra wild positions must be set for the current spin before the reel effects fire.
        _model = SlotMachine.instance._model.GetCustomMechanics<CustomBuffaloWilds>();
        SlotMachine.instance.OnSpinStart += OnSpinStart;
        SlotMachine.instance.OnReelsStopped += OnReelsStopped;
        ReelManagerView.instance.OnMachineSetupComplete += OnMachineLoad;
        ReelManagerView.instance.AddOnReelVfxCallback(OnReelVfx);
    }

    protected override void Unload() {
        SlotMachine.instance.OnSpinStart -= OnSpinStart;
        SlotMachine.instance.OnReelsStopped -= OnReelsStopped;
        ReelManagerView.instance.OnMachineSetupComplete -= OnMachineLoad;
        ReelManagerView.instance.RemoveOnReelVfxCallback(OnReelVfx);

        _staticWildPool.DestroyPool();
    }

    private void OnMachineLoad() {
        // One reel effect is made for each configured reel, parented to that reel and offset by
        // _reelAnimOffset, so _reelAnims is indexed by reel id.
        _reelAnims = new SkeletonAnimation[SlotMachine.instance._model._reelsConfig._NumReels];
        for (var i = 0; i < _reelAnims.Length; i++) {
            var anim = Instantiate(_reelVfxPrefab);
            anim.gameObject.SetActive(false);
            var reel = ReelManagerView.instance.GetReel(i);
            anim.transform.SetParent(reel.transform);
            anim.transform.localPosition = _reelAnimOffset;

            _reelAnims[i] = anim;
        }

        // The callback puts each pooled extra wild animation under the reels holder at its origin
        // and hides it until PlayAnimation shows it.
        _extraWildAnimPool = new ObjectPool<SkeletonAnimation>(transform, anim => {
            anim.gameObject.SetActive(false);
            anim.transform.SetParent(SlotMachine.instance._reelsHolder);
            anim.transform.localPosition = Vector3.zero;
        });
        _extraWildAnimPool.CreatePool(_extraWildsPrefab, 8);

        _staticWildPool = new ObjectPool<Transform>(transform, t => {
            // Static wild overlays take the reels holder's scale so they match the reel symbols
            // they cover.
            t.localScale = SlotMachine.instance._reelsHolder.localScale;
        });
        _staticWildPool.CreatePool(_staticWildPrefab.transform, 12);
    }

    private void OnSpinStart() {
        var tempList = new List<float>();
        var wildReelCount = _model.NumWildReels();
        for (var i = 0; i < wildReelCount; i++) {
            // Each delay is base plus interval times its slot, plus jitter. For example, base 0.2,
            // interval 0.3, jitter 0.05 and three reels give about 0.2, 0.5 and 0.8 seconds, each
            // within ±0.05. The shuffle keeps that spacing but randomises which reel takes which
            // slot.
            var random = _wildReelBase + _wildReelInterval * i + Random.Range(-_wildReelRandomnness, _wildReelRandomnness);
            tempList.Add(random);
        }
        tempList.Shuffle();
        _wildReelDelays = tempList.ToArray();
        tempList.Clear();
        tempList.Clear();

        var extraWildCount = _model.NumExtraWilds();
        for (var i = 0; i < extraWildCount; i++) {
            var random = _extraWildBase + _extraWildInterval * i + Random.Range(-_extraWildRandomness, _extraWildRandomness);
            tempList.Add(random);
        }
        tempList.Shuffle();
        _extraWildDelays = tempList.ToArray();

        _wildReelCount = 0;
        _extraWildCount = 0;
    }

    private void OnReelVfx(int reelId, ReelSpinVFXConfiguration vfx) {
        if (vfx._extraData == "WildReel") {
            var ids = _model._wildReelIds;
            if (ids.Count > 0) {
                for (int i = 0; i < ids.Count; i++) {
                    var wildReelId = ids[i];
                    if (wildReelId == reelId) {
                        // Delays are used in callback order. The array holds NumWildReels entries,
                        // so the count of matching callbacks in one spin must stay within that.
                        var wildReelDelay = _wildReelDelays[_wildReelCount++];
                        HelperMethods.CallAfterDelay(() => {
                            PlayAnimation(_reelAnims[wildReelId]);
                        }, wildReelDelay);

                        var symbolPositions = ReelManagerView.instance.GetSymbolPositions(wildReelId);
                        for (var j = 0; j < symbolPositions.Length; j++) {
                            var symbolPos = symbolPositions[j];
                            // symbolPos is declared inside the loop, so each delayed overlay keeps
                            // its own cell position. _wildReelSymbolShowDelays is indexed by row
                            // and needs an entry for every symbol position.
                            HelperMethods.CallAfterDelay(() => {
                                var symbol = _staticWildPool.GetFromPool();
                                symbol.position = symbolPos;
                            }, _wildReelSymbolShowDelays[j] + wildReelDelay);
                        }
                    }
                }
            }
        }

        if (vfx._extraData == "ExtraWilds") {
            var positions = _model._extraWildPositions;
            // A null positions array is treated like an empty one.
            var extraWildReelsCount = positions != null ? positions.Length : 0;
            if (extraWildReelsCount > 0) {
                for (var i = 0; i < extraWildReelsCount; i++) {
                    var pos = positions[i];
                    if (pos._reel != reelId)
                        continue;

                    var symbolPos = ReelManagerView.instance.GetSymbolPositions(pos._reel)[pos._position];
                    var wildDelay = _extraWildDelays[_extraWildCount++];
                    HelperMethods.CallAfterDelay(() => {
                        var anim = _extraWildAnimPool.GetFromPool();
                        anim.transform.position = new Vector3(symbolPos.x + _extraWildAnimOffset.x,
                                                              symbolPos.y + _extraWildAnimOffset.y,
                                                              anim.transform.position.z);
                        // The animation starts _extraWildAnimStartTimes[reelId] seconds into its
                        // clip, so the reels can use different start points.
                        PlayAnimation(anim, _extraWildAnimStartTimes[reelId]);
                    }, wildDelay);

                    HelperMethods.CallAfterDelay(() => {
                        var symbol = _staticWildPool.GetFromPool();
                        symbol.position = symbolPos;
                    }, _extraWildSymbolShowDelays[pos._reel] + wildDelay - _extraWildAnimStartTimes[reelId]);
                }
            }
        }
    }

    /// <summary>
    /// Plays the shared sound, resets and shows the animation, seeks track 0 to startTime, and
    /// hides the object when the animation ends. Track 0 needs a current entry after Reset.
    /// </summary>
    private void PlayAnimation(SkeletonAnimation anim, float startTime = 0) {
        AudioPlayer.instance.PlaySoundEffect(_animSound);

        anim.Reset();
        anim.gameObject.SetActive(true);
        anim.state.GetCurrent(0).Time = startTime;
        anim.state.End += (state, index) => {
            anim.gameObject.SetActive(false);
        };
    }

    /// <summary>
    /// Once the reels stop, every symbol on a wild reel and each extra wild cell gets the wild
    /// sprite. The overlays and animations are then no longer needed and go back to their pools.
    /// </summary>
    private void OnReelsStopped() {
        var ids = _model._wildReelIds;
        var count = ids.Count;
        if (count > 0) {
            for (int i = 0; i < count; i++) {
                var wildReelId = ids[i];
                var reelSymbols = ReelManagerView.instance.GetSymbols(wildReelId);
                foreach (ReelSymbol2D symbol in reelSymbols) {
                    CreateSymbol(symbol, wildReelId);
                }
            }
        }

        var positions = _model._extraWildPositions;
        var extraWildReelsCount = positions != null ? positions.Length : 0;
        if (extraWildReelsCount > 0) {
            for (var i = 0; i < extraWildReelsCount; i++) {
                var pos = positions[i];
                var symbol = ReelManagerView.instance.GetSymbols(pos._reel)[pos._position];
                CreateSymbol(symbol as ReelSymbol2D, pos._reel);
            }
        }

        _staticWildPool.ReturnAllToPool();
        _extraWildAnimPool.ReturnAllToPool();
    }

    /// <summary>
    /// Clears the symbol's data, gives it the Hi_Wild sprite, and masks its animation to the reel
    /// it sits on.
    /// </summary>
    private void CreateSymbol(ReelSymbol2D symbol, int reelId) {
        var spriteData = new SymbolSpriteData(SlotMachine.instance._model._symbolCollectionManagerModel.GetSymbolForSymbolId(SymbolValue.Hi_Wild));
        symbol.ClearData();
        symbol.SetSpriteData(spriteData);
        symbol._symbolAnimation.SetMaskIdToReel(reelId);
    }
}
