/*
 * Blends the animation of one configured symbol from payline to payline while winning paylines are
 * shown one at a time. On each single-phase payline event, it starts a delayed smooth-in on
 * matching symbols of the next payline that are not already on the current one. It smooths out
 * matching symbols of the previous payline that the current payline no longer uses. Init
 * subscribes to the SlotMachine events and Unload removes the handlers. Running symbols are
 * tracked in _smoothedSymbols so that OnResetForSpin can return them to static.
 */
using UnityEngine;
using System;
using System.Linq;

using System.Collections;
using System.Collections.Generic;

public class SmoothPaylineAnimation : CustomMechanicsView
{
           /// <summary>
           /// The only symbol value this mechanic smooths; every other symbol on a payline is
           /// ignored.
           /// </summary>
           [SerializeField]
           private SymbolValue _symbol;

           private SlotMachine _slotMachine;

           /// <summary>
           /// Lead time passed to SmoothIn: the in-animation starts this many seconds before the
           /// payline's display time ends.
           /// </summary>
           private float _durationAnimIn = 0.5f;

           private float _durationAnimOut = 0.5f;

           /// <summary>
           /// Symbols whose smooth coroutine is mid-animation. OnResetForSpin stops those
           /// coroutines before they can tidy up, so it uses this list to reset them.
           /// </summary>
           private List<ReelSymbol2D> _smoothedSymbols = new List<ReelSymbol2D>();

           /// <summary>
           /// The handlers are attached to the SlotMachine singleton, so Unload has to remove them
           /// again.
           /// </summary>
           protected override void Init()
           {
                      _slotMachine = SlotMachine.instance;

                      _slotMachine.OnPaylineAnimate += OnPaylineAnimate;
                      _slotMachine.OnResetForSpin += OnResetForSpin;
           }

           protected override void Unload()
           {
                      StopAllCoroutines();

                      _slotMachine.OnPaylineAnimate -= OnPaylineAnimate;
                      _slotMachine.OnResetForSpin -= OnResetForSpin;
           }

           /// <summary>
           /// The current payline's symbols come from the payline argument. The previous and next
           /// paylines are read from the model's results and resolved through ReelManagerView,
           /// using their reel and symbol positions.
           /// </summary>
           private void OnPaylineAnimate(PaylineSymbolPositions payline, PaylineController.PaylineAnimationState state, int index)
           {
                      // Ignores every phase except Single, where paylines are shown one after
                      // another.
                      if (state._phase != PaylineController.Phase.Single) return;

                      // Needs at least one payline result; with zero, the modulo below would
                      // divide by zero.
                      int numPaylines = _slotMachine._model._currentPaylineResults.Count;

                      // Indices wrap around: with 3 results, index 0 gives next 1 and previous 2,
                      // and index 2 gives next 0 and previous 1. With a single result, previous,
                      // current and next are all index 0.
                      int nextPaylineIndex = (index + 1) % numPaylines;
                      int prevPaylineIndex = index == 0 ? (numPaylines - 1) % numPaylines : (index - 1) % numPaylines;

                      PaylineResult nextPayline = _slotMachine._model._currentPaylineResults[nextPaylineIndex];
                      PaylineResult prevPayline = _slotMachine._model._currentPaylineResults[prevPaylineIndex];
                      PaylineResult currentPayline = _slotMachine._model._currentPaylineResults[index];

                      // current payline
                      List<ReelSymbol> currentParylineSmoothedSymbols = new List<ReelSymbol>();
                      // Records the configured symbols already animating on the current payline,
                      // so the next-payline loop does not start them again.
                      for (int i = 0; i < payline._symbolPositions.Length; i++)
                      {
                                 ReelSymbol rs = payline.GetSymbol(i);
                                 if (rs._SymbolValue == _symbol)
                                 {
                                            currentParylineSmoothedSymbols.Add(rs);
                                 }
                      }

                      // prev payline
                      List<ReelSymbol> prevParylineSmoothedSymbols = new List<ReelSymbol>();
                      for (int i = 0; i < prevPayline._symbolPositions.Length; i++)
                      {
                                 // Only the first _count positions of a result are examined: with
                                 // 5 positions and _count 3, indices 0 to 2 are read.
                                 if (i >= prevPayline._count)
                                 {
                                            continue;
                                 }

                                 ReelManagerView rm = ReelManagerView.instance;
                                 ReelSymbol rs = rm.GetSymbols(prevPayline._reelPositions[i], false)[prevPayline._symbolPositions[i]];

                                 if (rs._SymbolValue == _symbol)
                                 {
                                            prevParylineSmoothedSymbols.Add(rs);
                                 }
                      }

                      // next payline
                      for (int i = 0; i < nextPayline._symbolPositions.Length; i++)
                      {
                                 if (i >= nextPayline._count)
                                 {
                                            continue;
                                 }

                                 ReelManagerView rm = ReelManagerView.instance;
                                 ReelSymbol rs = rm.GetSymbols(nextPayline._reelPositions[i], false)[nextPayline._symbolPositions[i]];

                                 // Symbols also on the current payline are skipped because they
                                 // are already animating there.
                                 if (rs._SymbolValue == _symbol && !currentParylineSmoothedSymbols.Contains(rs))
                                 {
                                            // The coroutine starts now but waits inside SmoothIn,
                                            // so the in-animation plays near the end of the
                                            // current payline's display time.
                                            StartCoroutine(SmoothIn(_durationAnimIn, rs as ReelSymbol2D));
                                 }
                      }

                      // On the first loop at index 0, the wrapped previous index points at the
                      // last payline, which has not been shown yet, so nothing is smoothed out.
                      if (state._firstLoop && index == 0)
                      {
                                 return;
                      }

                      // remove symbols that passed through multiple payline loops
                      for (int i = 0; i < currentPayline._symbolPositions.Length; i++)
                      {
                                 if (i >= currentPayline._count)
                                 {
                                            continue;
                                 }

                                 ReelManagerView rm = ReelManagerView.instance;
                                 ReelSymbol rs = rm.GetSymbols(currentPayline._reelPositions[i], false)[currentPayline._symbolPositions[i]];

                                 // A symbol shared with the current payline keeps playing for it,
                                 // so it is dropped from the smooth-out list.
                                 if (prevParylineSmoothedSymbols.Contains(rs))
                                 {
                                            prevParylineSmoothedSymbols.Remove(rs);
                                 }
                      }

                      // Each remaining symbol from the previous payline fades out at once; the
                      // cast leaves null for symbols that are not ReelSymbol2D.
                      foreach (ReelSymbol rs in prevParylineSmoothedSymbols)
                      {
                                 StartCoroutine(SmoothOut(_durationAnimOut, rs as ReelSymbol2D));
                      }
           }

           /// <summary>
           /// Coroutines are stopped first so that none of them can add, remove or replay a symbol
           /// after the reset. Both animations of each tracked symbol are made static and their
           /// smooth parts hidden, because their own cleanup step never ran.
           /// </summary>
           private void OnResetForSpin()
           {
                      StopAllCoroutines();

                      foreach (ReelSymbol2D rs in _smoothedSymbols)
                      {
                                 SymbolAnimation sa = rs._symbolAnimation;

                                 if (sa != null)
                                 {
                                            sa.MakeStatic();

                                            if (sa._smooth != null)
                                            {
                                                       sa._smooth.Hide();
                                            }
                                 }

                                 SymbolAnimation expandingSa = rs._expandingSymbolAnimation;

                                 if (expandingSa != null)
                                 {
                                            expandingSa.MakeStatic();

                                            if (expandingSa._smooth != null)
                                            {
                                                       expandingSa._smooth.Hide();
                                            }
                                 }
                      }

                      // Emptied only after every entry has been reset, so the next spin starts
                      // with no tracked symbols.
                      _smoothedSymbols.Clear();
           }

           /// <summary>
           /// The symbol is registered only after its animation starts. It is unregistered after a
           /// fixed 0.5 s hold, once it has been made static and its parts hidden.
           /// </summary>
           private IEnumerator SmoothIn(float animTime, ReelSymbol2D sym)
           {
                      // If SlotMachine._paylineAnimTime were 2 and animTime 0.5, the wait would be
                      // 1.5 s, starting the in-animation 0.5 s before the payline ends.
                      yield return new WaitForSeconds(SlotMachine._paylineAnimTime - animTime);

                      // Skips the animation when the symbol is null after the wait, which includes
                      // the case where the cast found no ReelSymbol2D.
                      if (sym == null) yield break;

                      // The expanding animation, when present, is preferred over the normal symbol
                      // animation; the same choice is made in SmoothOut.
                      SymbolAnimation anim = (sym._expandingSymbolAnimation != null)
                                 ? sym._expandingSymbolAnimation
                                 : sym._symbolAnimation;

                      if (anim != null)
                      {
                                 anim.PlaySpecialAnimation2(sym, null, sym._ReelId);

                                 SmoothPaylineAnimationParts smoothParts = anim._smooth;

                                 if (smoothParts != null)
                                 {
                                            smoothParts.MakeIn();
                                 }
                      }

                      _smoothedSymbols.Add(sym);

                      yield return new WaitForSeconds(0.5f);

                      if (anim != null)
                      {
                                 anim.MakeStatic();
                      }

                      if (anim != null && anim._smooth != null)
                      {
                                 anim._smooth.Hide();
                      }

                      _smoothedSymbols.Remove(sym);
           }

           /// <summary>
           /// Starts the out-animation immediately, with no delay, and holds it for a fixed 0.5 s
           /// before making it static and hiding the parts.
           /// </summary>
           private IEnumerator SmoothOut(float animTime, ReelSymbol2D sym)
           {
                      SymbolAnimation anim = (sym._expandingSymbolAnimation != null)
                                 ? sym._expandingSymbolAnimation
                                 : sym._symbolAnimation;

                      anim.PlaySpecialAnimation2(sym, null, sym._ReelId);

                      SmoothPaylineAnimationParts smoothParts = anim._smooth;

                      if (smoothParts != null)
                      {
                                 smoothParts.MakeOut();
                      }

                      _smoothedSymbols.Add(sym);

                      yield return new WaitForSeconds(0.5f);

                      anim.MakeStatic();

                      if (anim._smooth != null)
                      {
                                 anim._smooth.Hide();
                      }

                      _smoothedSymbols.Remove(sym);
           }
}
