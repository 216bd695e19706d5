/*
 * Holds the project's rendering layer names and turns them into layer indices with
 * LayerMask.NameToLayer on every read. Despite their names, the Mask properties return a layer
 * index, not a bit mask; shift 1 by it to get a mask. NameToLayer returns -1 for a name missing
 * from the project's layer settings. The name fields are writable statics, so changing one changes
 * what its property returns.
 */
using UnityEngine;

public static class Layers
{
    public static string symbols = "Symbols";
    public static string ui = "svUI";
    public static string reels = "Reels";
    public static string reelsOverlay = "ReelsOverlay";
    public static string reels3DOverlay = "3dReelsOverlay";
    public static string reels3D = "3dReels";
    public static string offScreenSymbols = "OffScreenSymbols";

    public static string scene3D = "3DScene";
    public static string scene3dMid = "3DSceneMid";
    public static string scene3dAbove = "3DSceneAbove";
    public static string scene3dAboveAll = "3DSceneAboveEverything";

    public static int symbolsLayerMask
    {
        get
        {
            return LayerMask.NameToLayer(symbols);
        }
    }
    public static int uiLayerMask
    {
        get
        {
            return LayerMask.NameToLayer(ui);
        }
    }
    public static int reelsLayerMask
    {
        get
        {
            return LayerMask.NameToLayer(reels);
        }
    }

    public static int reelsOverlayLayerMask
    {
        get
        {
            return LayerMask.NameToLayer(reelsOverlay);
        }
    }

    public static int offScreenSymbolsLayerMask
    {
        get
        {
            return LayerMask.NameToLayer(offScreenSymbols);
        }
    }

    public static int scene3DMask
    {
        get
        {
            return LayerMask.NameToLayer(scene3D);
        }
    }

    /// <summary>
    /// The Id properties return the same kind of value as the Mask ones, a layer index.
    /// </summary>
    public static int scene3dMidId
    {
        get
        {
            return LayerMask.NameToLayer(scene3dMid);
        }
    }

    public static int scene3dAboveId
    {
        get
        {
            return LayerMask.NameToLayer(scene3dAbove);
        }
    }

    public static int scene3dAboveAllId
    {
        get
        {
            return LayerMask.NameToLayer(scene3dAboveAll);
        }
    }
}
