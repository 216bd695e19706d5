using UnityEngine;

public class FacebookCanvasConstants
{
  //This is the size of the flash game.
  public static int defaultWidth = 1024;
  public static int defaultHeight = 768;

  //This is the height of the Facebook Canvas in pixels. If things start looking wrong for some reason this should be the first thing you check.
  public static int canvasHeight = 934;
  //This is the amount of pixels above/beneath Canvas height that actual content should be position at
  public static float fullScreenWindowY = 520;
  public static float topBarY = 934;
  public static float topBarBGHeight = 80;

  /// <summary>
  /// Always 0 while currentHeight returns defaultHeight.
  /// </summary>
  public static int heightDiff
  {
    get {
      return currentHeight - defaultHeight;
    }
  }

  //This is the height of the canvas
  public static int currentHeight
  {
    get {
    return defaultHeight;
    }
  }
}
